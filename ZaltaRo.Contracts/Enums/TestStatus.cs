namespace ZaltaRo.Contracts.Enums;

/// <summary>Status of a test record.</summary>
public enum TestStatus { Pending = 1, Active = 2, Completed = 3, Cancelled = 4 }
