/*
 * Hands saved character records back to characters already in the scene, matching them by runtime
 * type and order. Clear resets the state, FillCharacterLists sorts the manager's characters into
 * one list per type, and each RestoreCharacter call loads a record into the next unused character
 * of the named type. The static lists and counters are shared, so each type's records must arrive
 * in the manager's order.
 */
using System.Collections.Generic;

public static class CharacterRestorer
{
	private static List<ThiefCharacter> mThieves = new List<ThiefCharacter>();
	private static List<PriestCharacter> mPriests = new List<PriestCharacter>();
	private static List<WorkerCharacter> mWorkers = new List<WorkerCharacter>();
	private static List<MummyCharacter> mMummies = new List<MummyCharacter>();

	private static int mThiefIndexToAssign = 0;
	private static int mPriestIndexToAssign = 0;
	private static int mWorkerIndexToAssign = 0;
	private static int mMummyIndexToAssign = 0;

	/// <summary>
	/// Must run before FillCharacterLists on a new load, since the lists append and the counters
	/// would otherwise point at earlier characters.
	/// </summary>
	public static void Clear()
	{
		mThieves.Clear();
		mPriests.Clear();
		mWorkers.Clear();
		mMummies.Clear();
		mThiefIndexToAssign = 0;
		mPriestIndexToAssign = 0;
		mWorkerIndexToAssign = 0;
		mMummyIndexToAssign = 0;
	}

	public static void FillCharacterLists()
	{
		foreach (Character character in CharacterManager.Instance().GetCharacters())
		{
			// Exact type comparison, so a subclass of one of these four types goes into no list.
			if(character.GetType() == typeof(PriestCharacter))
				mPriests.Add(character as PriestCharacter);
			else if(character.GetType() == typeof(WorkerCharacter))
				mWorkers.Add(character as WorkerCharacter);
			else if(character.GetType() == typeof(ThiefCharacter))
				mThieves.Add(character as ThiefCharacter);
			else if(character.GetType() == typeof(MummyCharacter))
				mMummies.Add(character as MummyCharacter);
		}
	}
    
	public static void RestoreCharacter(string type, string[] fields)
	{
		Character restoreChar = null;

		switch(type)
		{
		case "ThiefCharacter":
    		// Example: manager order Priest A, Worker B, Priest C gives mPriests [A, C]; the first
    		// two PriestCharacter records load into A, then C, and a third would index past the
    		// end and throw.
    		restoreChar = mThieves[mThiefIndexToAssign];
			++mThiefIndexToAssign;
			break;
		case "PriestCharacter":
			restoreChar = mPriests[mPriestIndexToAssign];
			++mPriestIndexToAssign;
			break;
		case "WorkerCharacter":
			restoreChar = mWorkers[mWorkerIndexToAssign];
			++mWorkerIndexToAssign;
			break;
		case "MummyCharacter":
			restoreChar = mMummies[mMummyIndexToAssign];
			++mMummyIndexToAssign;
			break;
		}

        SceneSerializer.Deserialize(fields, restoreChar);
		restoreChar.InitAnimationHelper();

		// Checks State as it stands after Deserialize has loaded the record.
		if(restoreChar.State is Character.CharacterStateInvisible)
			restoreChar.ClearAnimationActions();

		restoreChar.RestoreSerializedValues();
		restoreChar.Restore();

		// Only a character with both an origin and a destination gets its path rebuilt.
		if(restoreChar.GetOriginLocation() != null && restoreChar.GetDestinationLocation() != null)
		   restoreChar.RestorePath(restoreChar.GetOriginLocation(), restoreChar.GetDestinationLocation());

		restoreChar.RefreshActive();
	}

}
