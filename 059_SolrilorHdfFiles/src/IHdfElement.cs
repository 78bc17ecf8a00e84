/*
 * Hands an element a DataSourceJob list, a target measurement and a description object.
 */
using System.Collections.Generic;

using Solrilor.HdfFiles.FileStructure;

namespace Solrilor.HdfFiles
{
    public interface IHdfElement
    {
        void PrepareForHdf(List<DataSourceJob> SourceCollection, IMeasurement measurement, object description);
    }
}
