using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ExMixedFoldersConfig.Cultures
{
    /// <summary>
    /// provides the bindable resources and the culture switching of the application
    /// </summary>
    public class CultureResources
    {
        private static ObjectDataProvider m_provider;
        private static List<CultureInfo> pSupportedCultures = new List<CultureInfo>();

        /// <summary>
        /// Gets the list of cultures your application supports.
        /// </summary>
        public static List<CultureInfo> SupportedCultures
        {
            get { return pSupportedCultures; }
        }

        public CultureResources()
        {
        }

        /// <summary>
        /// Gets a new instance of the application resources
        /// </summary>
        public ExMixedFoldersConfig.Properties.Resources GetResourceInstance()
        {
            return new ExMixedFoldersConfig.Properties.Resources();
        }

        /// <summary>
        /// Gets the singleton ObjectDataProvider via the Application.FindResource.
        /// </summary>
        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                if (m_provider == null)
                {
                    m_provider = ((ObjectDataProvider)Application.Current.FindResource("Resources"));
                }

                return m_provider;
            }
        }

        /// <summary>
        /// Change the current culture used in the application, if it is supported.
        /// </summary>
        public static void ChangeCulture(CultureInfo culture)
        {
            if (pSupportedCultures.Contains(culture) == true)
            {
                Properties.Resources.Culture = culture;
                ResourceProvider.Refresh();
            }
        }
    }
}
