// Small replacement for the maker's device settings, which no registry serves.
using System.Collections.Generic;

namespace Jallavia.HardwareSDK.Device
{
    public class CommandArgs
    {
        private readonly Dictionary<string, string> settings;

        public CommandArgs(Dictionary<string, string> settings)
        {
            this.settings = settings;
        }

        public string this[string name] => settings[name];
    }
}
