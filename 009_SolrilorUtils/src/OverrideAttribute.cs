/*
 * Marks an ApplicationSettingsSection property; ApplicationConfiguration.Update copies that
 * property's value from new XML only when Override is true.
 */
using System;

namespace Solrilor.Utils
{
    public class OverrideAttribute : Attribute
    {
        private bool _override;

        public OverrideAttribute(bool overrideWithOldValue)
        {
            Override = overrideWithOldValue;
        }

        public bool Override
        {
            get { return _override; }
            set { _override = value; }
        }
    }
}
