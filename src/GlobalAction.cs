/*
 * Lazily initializes a subclass once from its stored source string on the first Execute, then runs
 * its action on each call.
 */
using System;

using UnityEngine;

using Object = UnityEngine.Object;

public abstract class GlobalAction
{
    private string _source = string.Empty;
    private bool _initialized;

    protected abstract void Init(string source);
    protected abstract void InternalExecute(LocalDataContext context);

    public void Execute(LocalDataContext context)
    {
        if (!_initialized)
        {
            Init(_source);

            _initialized = true;
        }

        InternalExecute(context);
    }

    /// <summary>
    /// Takes effect only before the first Execute, since Init never reruns.
    /// </summary>
    public void PushSource(string source)
    {
        _source = source;
    }
}
