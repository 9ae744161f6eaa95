/// <summary>
/// One shared T, made on first use.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T instance;

    public static T GetInstance()
    {
        if (instance == null)
        {
            instance = new T();
        }
        return instance;
    }

    public bool IsDisposed { get; set; }

    public virtual void Init()
    {
    }

    public virtual void Dispose()
    {
        IsDisposed = true;
    }
}
