/// <summary>
/// Mutable pair of two values of any types; each holds its default until set.
/// </summary>
public class Container<TFirst, TSecond>
{
    public TFirst FirstValue { get; set; }
    public TSecond SecondValue { get; set; }
}
