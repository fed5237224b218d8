using System;

/// <summary>
/// A DateTime kept as ticks, because JsonUtility cannot write DateTime itself.
/// </summary>
[Serializable]
public class SerializableDateTime
{
    public long ticks;

    public SerializableDateTime(DateTime date)
    {
        ticks = date.Ticks;
    }
}
