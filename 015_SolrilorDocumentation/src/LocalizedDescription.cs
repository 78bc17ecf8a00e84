/*
 * Supplies a property description whose text comes from a resource table. The text is looked up by
 * key in the resources of the given type on the first read of Description, then cached.
 */
using System;
using System.Text;
using System.Resources;
using System.ComponentModel;

namespace Solrilor.Documentation
{
    public class LocalizedDescription : DescriptionAttribute
    {
        private string _localizedString;
        private System.Type _resourceType;
        private string _cachedTxt;

        public LocalizedDescription(System.Type resourceType, string localizedString)
        {
            _resourceType = resourceType;
            _localizedString = localizedString;
        }

        public override string Description
        {
            get
            {
                // The cache test treats empty like unset, so a missing key (null from GetString)
                // is looked up again on every read.
                if (string.IsNullOrEmpty(_cachedTxt))
                {
                    ResourceManager rs = new ResourceManager(_resourceType);
                    _cachedTxt = rs.GetString(_localizedString);
                }

                return _cachedTxt;
            }
        }
    }
}
