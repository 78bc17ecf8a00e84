namespace Solrilor.HdfFiles.FileStructure
{
  public class BlockCreationInformation
  {
    
    /// <summary>
    /// UseDouble stays false unless set.
    /// </summary>
    public BlockCreationInformation()
    {
    }
    /// <summary>
    /// False if full precision is not needed
    /// </summary>
    public bool UseDouble { get; set; }
  }
}
