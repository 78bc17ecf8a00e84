/*
 * Holds three values for one part of a curve drawing: whether it is a dual block, its block number
 * and its trigger time. The constructor sets all three, and each property reads or overwrites its
 * field without any checks.
 */
namespace Solrilor.Plots
{
   public class CurveDrawingPartInfo
   {  
      private bool _isDualBlock ;
      private int _blockNr ;
      private double _triggerTime ;

      public CurveDrawingPartInfo(bool isDualBlock, int blockNr, double triggerTime)
      {
         _isDualBlock = isDualBlock ;
         _blockNr = blockNr ;
         _triggerTime = triggerTime ;
      }

	#region Property: IsDualBlock
	/// <exclude/>
	public bool IsDualBlock
	{
		get
		{
			return _isDualBlock;
		}
		set
		{
			_isDualBlock = value;
		}
	}
	#endregion

	#region Property: BlockNr
	/// <exclude/>
	public int BlockNr
	{
		get
		{
			return _blockNr;
		}
		set
		{
			_blockNr = value;
		}
	}
	#endregion
	
	#region Property: TriggerTime
	/// <exclude/>
	public double TriggerTime
	{
		get
		{
			return _triggerTime;
		}
		set
		{
			_triggerTime = value;
		}
	}

	#endregion

	}
}
