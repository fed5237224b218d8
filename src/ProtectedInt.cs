/// <summary>
/// An int kept masked in memory, so a memory scanner does not find the plain value. It converts
/// to and from int, so += works on it.
/// </summary>
public struct ProtectedInt
{
    static readonly System.Random keys = new System.Random();
    readonly int key;
    readonly int masked;

    ProtectedInt(int value)
    {
        key = keys.Next(1, int.MaxValue);
        masked = value ^ key;
    }

    public static implicit operator int(ProtectedInt p)
    {
        return p.masked ^ p.key;
    }

    public static implicit operator ProtectedInt(int value)
    {
        return new ProtectedInt(value);
    }

    public override string ToString()
    {
        return ((int)this).ToString();
    }
}
