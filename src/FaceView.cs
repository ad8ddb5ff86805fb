/*
 * Builds two eye frames for a figure from its eye data. The first frame holds only the half-closed
 * eye; the second stacks the half-closed eye under the full-closed one. Init derives one rect from
 * the sprite's offset and size and passes it to both frame builders.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

public class FaceView : MonoBehaviour
{
	public GameObject FirstFrame;
	public GameObject SecondFrame;

	private void CreateFirstFrame(FigureData figureData, Rect figureRect)
	{
		// Without the needed eye data the method returns before clearing, so the frame keeps any
		// children it already had.
		if (figureData.EyeInfoData == null || figureData.EyeInfoData.HalfClosed == null) return;
		Utils.Helper.RemoveChildren(FirstFrame.transform);
		var firstFrameGameObject = figureData.EyeInfoData.HalfClosed.CreateGameObject(figureRect);
		firstFrameGameObject.transform.SetParent(FirstFrame.transform);
		firstFrameGameObject.transform.SetAsFirstSibling();
	}

	public void Init(FigureData figureData)
	{
		var figureRect = new Rect(figureData.Sprite.Offset.x, figureData.Sprite.Offset.y, figureData.Sprite.Size.x, figureData.Sprite.Size.y);
		CreateFirstFrame(figureData, figureRect);
		CreateSecondFrame(figureData, figureRect);
	}

	private void CreateSecondFrame(FigureData figureData, Rect figureRect)
	{
		if (figureData.EyeInfoData == null || figureData.EyeInfoData.HalfClosed == null || figureData.EyeInfoData.FullClosed == null) return;
		var halfClosed = figureData.EyeInfoData.HalfClosed.CreateGameObject(figureRect);
		var fullClosed = figureData.EyeInfoData.FullClosed.CreateGameObject(figureRect);
		Utils.Helper.RemoveChildren(SecondFrame.transform);
		halfClosed.transform.SetParent(SecondFrame.transform);
		halfClosed.transform.SetAsFirstSibling();
		fullClosed.transform.SetParent(SecondFrame.transform);
		// The last sibling is drawn over earlier ones, so the full-closed eye covers the
		// half-closed one.
		fullClosed.transform.SetAsLastSibling();
	}

}
