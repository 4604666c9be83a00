namespace Assets.Scripts.Common
{
    // Made from the prefab view "Common/<TypeName>" on first use; state kept in TMonoSingleton<T>.
    public class TPrefabSingleton<T> : TMonoSingleton<T> where T : UnityEngine.MonoBehaviour
    {
        public static new T instance
        {
            get { return GetInstance(true); }
        }

        public static new T GetInstance()
        {
            return GetInstance(true);
        }
    }
}
