// Stand-in for the host platform's helper class I4Framework.Func (assembly Predefine).
namespace I4Framework
{
    using System.Windows;

    public static class Func
    {
        /// <summary>
        ///     The application's resource with that key, else the default.
        /// </summary>
        public static object GetResource(string key, object defaultValue)
        {
            return Application.Current?.TryFindResource(key) ?? defaultValue;
        }
    }
}
