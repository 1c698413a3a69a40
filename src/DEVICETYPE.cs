/// <summary>
/// Three device types with implicit values: HIGH is 0, MEDIUM 1, LOW 2.
/// </summary>
public enum DEVICETYPE
{
    HIGH,
    MEDIUM,
    LOW
}
