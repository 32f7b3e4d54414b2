/*
 * Tracks a beartrap's yield over up to five successive harvests, with each slot holding food,
 * stone and a time before collection. A single index selects the current slot for the properties
 * and for IsCurrentlyHarvestable, and NextHarvest moves that index forward. Serialize and
 * Deserialize write and read the index and all three arrays as one '$'-separated string.
 */
using UnityEngine;
using System.Text;

public partial class Building : MonoBehaviour
{
	public partial class BeartrapFunctionnality : BaseFunctionnality
	{
		/// <summary>
		/// Number of harvest slots; the array sizes and the serialized layout both depend on it.
		/// </summary>
		private static readonly int HARVEST_MAX_COUNT = 5;
		private int mCurrentBeartrapHarvestIndex;
		private int[] mBeartrapFood = new int[HARVEST_MAX_COUNT];
		private int[] mBeartrapStone = new int[HARVEST_MAX_COUNT];
		private float[] mTimeBeforeCollect = new float[HARVEST_MAX_COUNT];

		public  BeartrapFunctionnality(Building Owner):base(Owner)
		{
			for (int i = 0; i < HARVEST_MAX_COUNT; ++i)
			{
				mBeartrapFood[i] = 0;
				mBeartrapStone[i] = 0;
				mTimeBeforeCollect[i] = 0f;
			}
		}

		public int BeartrapFood
		{
			// These properties read and write the slot chosen by mCurrentBeartrapHarvestIndex, so
			// their values change after NextHarvest.
			get { return mBeartrapFood[mCurrentBeartrapHarvestIndex]; }
			private set { mBeartrapFood[mCurrentBeartrapHarvestIndex] = value;}
		}
		
		public int BeartrapStone
		{
			get { return mBeartrapStone[mCurrentBeartrapHarvestIndex]; }
			private set { mBeartrapStone[mCurrentBeartrapHarvestIndex] = value; }
		}
		
		public float TimeBeforeCollect
		{
			get { return mTimeBeforeCollect[mCurrentBeartrapHarvestIndex]; }
			private set { mTimeBeforeCollect[mCurrentBeartrapHarvestIndex] = value; }
		}

		public void NextHarvest()
		{
			++mCurrentBeartrapHarvestIndex;
		}

		public bool IsCurrentlyHarvestable()
		{
			// Once NextHarvest has moved the index to HARVEST_MAX_COUNT or beyond, nothing is
			// harvestable; otherwise a slot counts if it holds any food or any stone.
			if (mCurrentBeartrapHarvestIndex < HARVEST_MAX_COUNT)
				return (mBeartrapFood[mCurrentBeartrapHarvestIndex] > 0 || mBeartrapStone[mCurrentBeartrapHarvestIndex] > 0);

			return false;
		}
		
		public override Sprite GetBuildingInfoDefaultSprite (BuildingInfo Info)
		{
			Sprite CarrotSprite = SpriteSet.InstanciateAnimatedSprite("beartrap_plant", true);
			CarrotSprite.PlayAnimRandom("idleopened_bottom");
			return CarrotSprite;
		}

		public override string Serialize()
		{
			StringBuilder SerializedString = new StringBuilder(256);
			
			// Layout: the index, then five stone values, five food values and five times, giving
			// 16 fields with no trailing separator.
			SerializedString.Append(mCurrentBeartrapHarvestIndex.ToString());

			for (int i = 0; i < HARVEST_MAX_COUNT; ++i)
			{
				SerializedString.Append('$');
				SerializedString.Append(mBeartrapStone[i]);
			}

			for (int i = 0; i < HARVEST_MAX_COUNT; ++i)
			{
				SerializedString.Append('$');
				SerializedString.Append(mBeartrapFood[i]);
			}

			for (int i = 0; i < HARVEST_MAX_COUNT; ++i)
			{
				SerializedString.Append('$');
				SerializedString.Append(mTimeBeforeCollect[i]);
			}

			return SerializedString.ToString();
		}
		
		public override void Deserialize (string s)
		{
			string[] SplittedSerializedString = s.Split('$');
			// Fields are read in the same order Serialize wrote them: stone at positions 1 to 5,
			// food at 6 to 10 and times at 11 to 15.
			mCurrentBeartrapHarvestIndex = (int)TypeConverter.ConvertType(SplittedSerializedString[0], typeof(int));

			for (int i = 0; i < HARVEST_MAX_COUNT; ++i)
			{
				mBeartrapStone[i] = (int)TypeConverter.ConvertType(SplittedSerializedString[i + 1], typeof(int));
			}
			
			for (int i = 0; i < HARVEST_MAX_COUNT; ++i)
			{
				mBeartrapFood[i] = (int)TypeConverter.ConvertType(SplittedSerializedString[i + HARVEST_MAX_COUNT + 1], typeof(int));
			}
			
			for (int i = 0; i < HARVEST_MAX_COUNT; ++i)
			{
				mTimeBeforeCollect[i] = (float)TypeConverter.ConvertType(SplittedSerializedString[i + HARVEST_MAX_COUNT * 2 + 1], typeof(float));
			}
		}
	}
}
