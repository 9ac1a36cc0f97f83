using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public sealed partial class TrackPanel : System.Windows.Forms.ScrollableControl
{
	#region Indices of the flagged child controls.

	private System.Collections.Generic.IEnumerable<int> GetFlaggedIndices()
	{
		for (int index = 0; index < Controls.Count; index++)
		{
			// Every child's Tag must be a TrackItem, or the cast throws. The iterator is lazy, so
			// Controls is read at enumeration time.
			if (((TrackItem)Controls[index].Tag).vf)
			{
				yield return index;
			}
		}
	}
	#endregion
}
