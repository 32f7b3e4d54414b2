/// <summary>
/// Actions sharing one animation binding. The binding key is the group name, so a group named
/// like an action (Mummy_Walk) shares that action's binding.
/// </summary>
public enum AnimationGroup
{
	None,
	Worker_Construct_Upgrade_Repair_Destroy,
	Worker_Quarry_RemoveRock_RepairBridge,
	Thief_Idle_Whistle,
	Priest_ActivatePort_ExchangePort_TradeMarket,
	Mummy_Walk
}
