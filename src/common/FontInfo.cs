/*
 * Plain mutable record for one font entry, holding a name, a value, a registry key path and a
 * corrupt flag; each property reads and writes its backing field directly, with no checks.
 */
namespace NordeTec.common
{
    public class FontInfo
    {
        private string _registryKeyPath;
        private bool _isCorrupt;
        private string _name;
        private string _value;
        public string RegistryKeyPath
        {
            get => this._registryKeyPath;
            set => this._registryKeyPath = value;
        }

        public bool IsCorrupt
        {
            get => this._isCorrupt;
            set => this._isCorrupt = value;
        }

        public string Name
        {
            get => this._name;
            set => this._name = value;
        }

        public string Value
        {
            get => this._value;
            set => this._value = value;
        }
    }
}
