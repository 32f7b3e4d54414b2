/// <summary>
/// Progress bar script.
/// </summary>
public class ProgressBarScript : InGameButtonBase
{
    Building mBuilding = null;
    Sprite mCurrentActionChip;

    #region Utility Function

    /// <summary>
    /// Called when this object is disabled
    /// </summary>
    private void OnDisable()
    {
        // no need to keep
        if (mCurrentActionChip != null)
        {
            mCurrentActionChip.FreeSprite();
            mCurrentActionChip = null;
        }
    }

    /// <summary>
    /// Called before update is call for the first time.
    /// </summary>
    protected override void LocalStart()
    {
        // Offset of (16, -62) from the chip's base position.
        UnityEngine.Vector2 diff = new UnityEngine.Vector2(32f, -62f)
                        + UnityEngine.Vector2.right * -16f;

        mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        // The chip is created once, from the building state at start, so it does not change while
        // the menu stays open.
        mCurrentActionChip = SpriteSet.InstanciateSprite(mBuilding.CurrentState.GetActionChipNameByState());
        mCurrentActionChip.SetDrawLayer(5);
        mCurrentActionChip.hidden = false;
        mCurrentActionChip.SetCenterPosition(
                    Extensions.Offset3_2(new UnityEngine.Vector2(489f, 725f),
                                                   diff));
        UnityEngine.Vector2 currentCenterPosition = new UnityEngine.Vector2(mCurrentActionChip.GetCenterPosition().x,
            mCurrentActionChip.GetCenterPosition().y);
        // Moves the chip by its reference point offset after the first placement.
        currentCenterPosition += new UnityEngine.Vector2(mCurrentActionChip.ReferencePointOffset.x,
           mCurrentActionChip.ReferencePointOffset.y);
        mCurrentActionChip.SetCenterPosition(currentCenterPosition);
        mCurrentActionChip.SetZ(-720f);
    }
    #endregion


    /// <summary>
    /// Updates the state of the button.
    /// </summary>
    protected override void UpdateButtonState()
    {
        // Once progress starts, the button is hidden for every building except the main building,
        // and any open tooltip is closed if the pointer is over it.
        if (mBuilding.GetProgress() > 0 && mBuilding.GetBuildingInfo().buildingTypeID != BuildingTypeID.MainBuilding)
        {
            mButtonObject.SetVisible(false);
            if (mButtonObject.InputIsOverButton())
            {
                SendMessage("OnButtonQuit", UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
        }

        base.UpdateButtonState();
    }

    /// <summary>
    /// Called when some button on this object is clicked
    /// </summary>
    private void OnButtonClicked()
    {
        if (mButtonObject.ButtonIsEnable == true)
        {
            AudioManager.PlayOneShotSFX("012_gui_button_click", false);
            switch (mButtonObject.mAssociatedAction)
            {
                // Sub button 1 : cancel
                case "cancel_action":
                    // Cancelling is left to the menu for whichever building it has selected.
                    mMenu.CancelAction();
                    break;
            }
        }
    }
}
