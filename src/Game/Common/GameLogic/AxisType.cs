/// <summary>
/// Four signed axis choices: +X, −X, +Z and −Z.
/// </summary>
public enum AxisType
{
    AxisX,
    MinusAxisX,
    AxisZ,
    MinusAxisZ,
}
