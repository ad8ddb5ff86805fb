/*
 * Holds four lists of slot assets: draw order, two button orders, and slots blocked in trial.
 */
using UnityEngine;

public class SlotOrderExport : ScriptableObject
{
	public SlotExport[] DrawOrder;
	public SlotExport[] ButtonOrder;
	public SlotExport[] MakeUpButtonOrder;

	public SlotExport[] BlockedInTrial;
}
