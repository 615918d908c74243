/*
 * Lazily creates one shared T per closed generic type. Double-checked locking builds it at most
 * once, and the volatile field makes the unlocked check see a fully published instance.
 */
namespace models.config_base
{
    class Singleton<T> where T : class, new()
    {

        private static volatile T _instance = null;

        private static readonly object syslock = new object();

        public static T getInstance()
        {
            if (null == _instance)
            {
                lock (syslock)
                {
                    if (null == _instance)
                    {
                        _instance = new T();
                    }
                }
            }
            return _instance;
        }



    }
}
