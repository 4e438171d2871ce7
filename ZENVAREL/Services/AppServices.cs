using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZENVAREL.Services
{
    /// <summary>
    /// Application-wide registry of services, one instance per service type.
    /// </summary>
    public static class AppServices
    {
        private static readonly Dictionary<Type, object> m_Services = new Dictionary<Type, object>();

        /// <summary>
        /// Application id used in referral links; the product name unless the application sets it.
        /// </summary>
        public static string Id { get; set; } = Application.ProductName;

        public static void Register<T>(T Service) where T : class
        {
            lock (m_Services)
            {
                m_Services[typeof(T)] = Service;
            }
        }

        public static T GetService<T>() where T : class
        {
            lock (m_Services)
            {
                return m_Services.TryGetValue(typeof(T), out object Service) ? (T)Service : null;
            }
        }

        public static T GetRequiredService<T>() where T : class
        {
            return GetService<T>() ?? throw new InvalidOperationException($"No {typeof(T).Name} service registered");
        }

        public static void Expect<T>(Action<T> fnAction) where T : class
        {
            fnAction(GetRequiredService<T>());
        }
    }
}
