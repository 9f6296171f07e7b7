/// <summary>
/// Base for an integer value built from text: PushSource stores the text, the first Value call
/// hands it once to Init, then InternalValue computes each result.
/// </summary>
public abstract class GlobalValue
{
    private string _source = string.Empty;
    private bool _initialized;

    protected abstract void Init(string source);
    protected abstract int InternalValue(LocalDataContext context);

    public int Value(LocalDataContext context)
    {
        if (!_initialized)
        {
            Init(_source);

            _initialized = true;
        }

        return InternalValue(context);
    }

    public void PushSource(string source)
    {
        _source = source;
    }
}
