/// <summary>
/// One analytics event: its name, a parameter (often several values joined by ';'), and the
/// count, cost and coin balance that go with it. Unused parts are empty.
/// </summary>
public class AnalyticEvent
{
    public readonly string Name;
    public readonly string Param;
    public readonly string Count;
    public readonly string Cost;
    public readonly string Balance;

    public AnalyticEvent(string name, string param, string count = "", string cost = "", string balance = "")
    {
        Name = name;
        Param = param;
        Count = count;
        Cost = cost;
        Balance = balance;
    }

    public override string ToString()
    {
        return Name + " [" + Param + "] count=" + Count + " cost=" + Cost + " balance=" + Balance;
    }
}
