/*
 * Drop target for the single-item details view that refuses drag and drop and reports -1 as its
 * inventory swap position.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TargetAreaDetailsSingleItem : Common.TargetAreaBase<DetailsSingleItem>
{
    public override bool CanDragDrop { get { return false; } }
    public override int  InventorySwapPosition { get { return -1; } }
}
