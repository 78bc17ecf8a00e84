/*
 * Supplies a property-grid category whose text comes from a resource table. The text is looked up
 * by key in the resources of the given type on first use, then cached.
 */
using System;
using System.Text;
using System.Resources;
using System.ComponentModel;

namespace Solrilor.Documentation
{
    public class LocalizedCategory : CategoryAttribute
    {
        private string _localizedString;
        private System.Type _resourceType;
        private string _cachedTxt;

        public LocalizedCategory(System.Type resourceType, string localizedString)
        {
            _resourceType = resourceType;
            _localizedString = localizedString;
        }

        protected override string GetLocalizedString(string value)
        {
            // The value argument is not used. An empty or missing result (GetString returns null)
            // is looked up again on the next call.
            if (string.IsNullOrEmpty(_cachedTxt))
            {
                ResourceManager rs = new ResourceManager(_resourceType);
                _cachedTxt = rs.GetString(_localizedString);
            }

            return _cachedTxt;
        }
    }
}
