/*
 * Computes the settings panel height before the transition: the top group height plus padding,
 * then one 84-unit row plus padding for each cell and fixed object, then closing padding. The
 * height tween targets that height.
 */
using UnityEngine;

[System.Serializable]
public class Trans_AppSettings : Transistor
{
    internal GO_AppSettings go;

    public TweenHeight twPadH;

    public TweenPosition twPos;

    public float grOtherSize;

    override protected void OnFindTargetTransform()
    {
		go.layoutL.NeededCellCount = go.adapter.curChildAdapters.Count;
		grOtherSize = NGUIMath.CalculateRelativeWidgetBounds(GrOtherObjTop.transform, true).size.y;
		Size.y = grOtherSize + go.layoutL.Padding;
		Size.y += (go.layoutL.NeededCellCount + go.layoutL.SurFixObjs.Length) * (84 + go.layoutL.Padding);
		Size.y += go.layoutL.Padding;
		twPadH.to = (int)Size.y;
        twPos.from = new Vector3(MGUI.whl.width * .5f, MGUI.whl.height * -.5f);
    }
}
