using System;

/// <summary>
/// class that allows you to use a scope profile using use statement
/// </summary>

public class ScopeProfiler : IDisposable {

    private ScopeProfiler() { }

    public ScopeProfiler(String name)
    {
    }

    public static ScopeProfiler Scope(String name)
    {
        return new ScopeProfiler(name);
    }

    public void Dispose()
    {
    }
}
