/// <summary>
/// What a character is animated doing. CharacterAnimationBindingHelper keys its bindings by the
/// name, and saves store the name.
/// </summary>
public enum AnimationAction
{
	None,
	Generic_Idle,
	Generic_Walk,
	Generic_Run,
	Generic_EndDance,
	Worker_Construct,
	Worker_Upgrade,
	Worker_Repair,
	Worker_Destroy,
	Worker_OpenTreasure,
	Worker_Spit,
	Worker_RepairBridge,
	Worker_DoActionOnEmbellish,
	Worker_Stunned,
	Worker_RemoveRock,
	Worker_Hit,
	Worker_Idle_OnlyWorker,
	Worker_DigQuarry,
	Worker_PlaceEgg,
	Thief_StepOut,
	Thief_Whistle,
	Thief_Shake,
	Thief_Shake_Charged,
	Thief_Caught,
	Thief_NoLuck,
	Thief_Walk,
	Priest_TradeDealer,
	Priest_TradeMarket,
	Priest_ExchangePort,
	Priest_CollectEgg,
	Priest_Collect,
	Priest_ActivatePort,
	Priest_PayNomad,
	Mummy_Walk,
	Mummy_Death,
	Mummy_Attack
}
