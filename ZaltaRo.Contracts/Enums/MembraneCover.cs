/*
 * Membrane attribute enums whose values start at 1, so default zero matches no named member.
 */
namespace ZaltaRo.Contracts.Enums;

public enum MembraneCover { WithCover = 1 }
public enum MembraneFinish { Frosted = 1 }
public enum MembraneLogo { Logo = 1, NoLogo = 2 }
public enum MembraneFeature { Shot = 1 }
public enum MembranePatternSize { Enlarged = 1, Standard = 2, Reduced = 3 }
