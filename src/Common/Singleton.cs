/// <summary>
/// Creates one T lazily on first access. A double-checked lock makes concurrent first reads build
/// it only once, and Init runs before the instance is stored. Init and UnInit are empty hooks for
/// subclasses.
/// </summary>
public class Singleton<T> where T : Singleton<T>, new()
{
    private static T m_Instance;
    private static readonly object m_Lock = new object();

    public static T instance
    {
        get
        {
            if (m_Instance == null)
            {
                lock (m_Lock)
                {
                    if (m_Instance == null)
                    {
                        T obj = new T();
                        obj.Init();
                        m_Instance = obj;
                    }
                }
            }
            return m_Instance;
        }
    }

    public virtual void Init()
    {
    }

    public virtual void UnInit()
    {
    }
}
