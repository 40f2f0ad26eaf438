// Stand-in for the phone: the app's settings, kept in a file of the app on the stand-in device,
// a line a value: key, type and value.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PhoneStandIn;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly string file;

        IsolatedStorageSettings(string file)
        {
            this.file = file;
            foreach (string[] line in File.Exists(file) ? File.ReadLines(file).Select(l => l.Split('\t')) : [])
            {
                Type type = Type.GetType(line[1]) ?? Device.App.GetType(line[1], true);
                values[line[0]] = type.IsEnum ? Enum.Parse(type, line[2])
                    : Convert.ChangeType(line[2], type, CultureInfo.InvariantCulture);
            }
        }

        public static IsolatedStorageSettings ApplicationSettings => applicationSettings ??=
            new IsolatedStorageSettings(Device.Local($@"\Applications\Data\{Device.ProductId}\Data\IsolatedStore\__ApplicationSettings"));

        /// <summary>A new launch reads the settings from the device again.</summary>
        internal static void Reset()
        {
            applicationSettings = null;
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Values are saved as text and read back with Enum.Parse or Convert.ChangeType, so
            // only such simple values survive a relaunch, while the phone's settings keep any
            // data-contract serializable object.
            File.WriteAllLines(file, values.Select(v =>
                v.Key + "\t" + v.Value.GetType().FullName + "\t" + Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
        }
    }
}
