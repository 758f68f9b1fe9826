/*
 * Describes printing a membrane's Lecalo file with an optional material, a cut type, a rotation in
 * degrees, X and Y mirroring, an axis swap and centering. The sale prompt on the agent is enabled
 * unless it is turned off.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.AgentCommands.Commands.PrintLecaloFile
{
    public class PrintLecaloFileRequest
    {
        public int MembraneId { get; set; }

        public int? MaterialId { get; set; }

        public CutTypeId CutTypeId { get; set; }

        public double RotationDegrees { get; set; }

        public bool MirrorX { get; set; }

        public bool MirrorY { get; set; }

        public bool ExchangeXY { get; set; }

        public bool CenterOnSheet { get; set; }

        public bool PromptSaleOnAgent { get; set; } = true;
    }
}
