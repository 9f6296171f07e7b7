/// <summary>
/// Base for a condition built from text: PushSource stores the text, the first Check hands it once
/// to Init, and later sources are never parsed.
/// </summary>
public abstract class GlobalCondition
{
    private string _source = string.Empty;
    private bool _initialized;

    protected abstract void Init(string source);
    protected abstract bool InternalCheck(LocalDataContext context);

    public bool Check(LocalDataContext context)
    {
        if (!_initialized)
        {
            Init(_source);

            _initialized = true;
        }

        return InternalCheck(context);
    }

    public void PushSource(string source)
    {
        _source = source;
    }
}
