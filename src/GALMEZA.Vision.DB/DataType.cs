namespace GALMEZA.Vision.DB;

/// <summary>
/// The kind of value a process or preprocess parameter holds (stored as Data_type).
/// </summary>
public enum DataType
{
    Percentage = 2,
    Enumeration = 8,
    ResultData = 9,
    ResultDataOption = 10,
}
