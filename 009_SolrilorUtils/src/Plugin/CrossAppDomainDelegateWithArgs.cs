namespace Solrilor.Utils.Plugin
{
    /// <summary>
    /// A callback run by CrossAppDomainExecute inside another AppDomain. Its arguments and result
    /// must be serializable or marshal-by-reference.
    /// </summary>
    public delegate object CrossAppDomainDelegateWithArgs(params object[] args);
}
