/*
 * Produces the member names of the bound value's enum type as a string array, for example as the
 * items of a list. When a ResourceManager is set, each name is replaced by a resource string whose
 * key is the name prefixed with Prefix and the parameter.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Resources;

namespace Telranix.SolneVo.Controls.Converters
{
    public class EnumToNamesConverter : IValueConverter
    {
        private string _prefix;

        public string Prefix
        {
            get { return _prefix; }
            set { _prefix = value;}
        }

        private ResourceManager _resourceManager;

        public ResourceManager ResourceManager
        {
            get { return _resourceManager; }
            set { _resourceManager = value; }
        }
   
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be non-null, because its runtime type supplies the names.
            var names = Enum.GetNames(value.GetType());

            if (ResourceManager != null)
            {
                // Example: Prefix "Enum_", parameter "Color" and name "Red" give the key
                // "Enum_ColorRed". A null Prefix or parameter becomes empty text.
                string prefix = $"{Prefix}{parameter}";

                for (int i = 0; i < names.Length; i++)
                {
                    string name = ResourceManager.GetString(prefix + names[i]);

                    // A name with no resource string is left as the raw member name.
                    if (name != null)
                    {
                        names[i] = name;
                    }
                }
            }

            return names;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding must be one-way, because the names are never turned back into a value.
            throw new ArgumentOutOfRangeException();
        }
    }
}
