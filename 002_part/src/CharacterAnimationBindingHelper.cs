/*
 * Maps each animation action to a set of animation names and sprites per direction, then picks the
 * right one and starts it on a character sprite. Each action first gets a string key in one table,
 * either its own name or a shared group name. A second table maps that key to a four-slot binding
 * element, so all actions in one group share one element. Actions must be registered before
 * playback. SetDefaultAnimationAndDirection must name a registered action before InitDefaultSprite
 * or any fallback in PlayAnimationOnSprite can work.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterAnimationBindingHelper
{
    #region NestedClass
    /// <summary>
    /// Holds one action's animation names and sprites in four slots, indexed by casting a
    /// CharacterDirection to int. An empty name or a null sprite in a slot means that direction was
    /// never set.
    /// </summary>
    class AnimationBindingElement
    {
        #region InstanceProperties
        public string[] AnimationName
        {
            get { return mAnimationName; }
        }

        public Sprite[] SpecificAnimationSprite
        {
            get { return mSpecificAnimationSprite; }
        }

        public Sprite DefaultAnimationSprite
        {
            get { return mDefaultAnimationSprite; }
        }

        /// <summary>
        /// Slots start as empty strings, not null, so GetAnimationName can test Length without a
        /// null check.
        /// </summary>
        private string[] mAnimationName = new string[4] { String.Empty, String.Empty, String.Empty, String.Empty };
        private Sprite[] mSpecificAnimationSprite = new Sprite[4];
        private Sprite mDefaultAnimationSprite = null;
        #endregion

        #region PublicMethodes
        /// <summary>
        /// Returns the direction's own sprite when one was stored, otherwise the default sprite.
        /// The result is null only when neither was set.
        /// </summary>
        public Sprite GetSprite(CharacterDirection Direction)
        {
            // Notdefined is handled before the cast, so it is never used as an array index.
            if (Direction == CharacterDirection.Notdefined)
            {
                Debug.LogWarning("CharacterAnimationBindingHelper.GetSprite(): The asked sprite has no defined direction!: " + (DefaultAnimationSprite != null ? DefaultAnimationSprite.Name : "null"));
                return DefaultAnimationSprite;
            }

            if (mSpecificAnimationSprite[(int)Direction] != null)
                return mSpecificAnimationSprite[(int)Direction];

            return mDefaultAnimationSprite;
        }

        /// <summary>
        /// Builds each supported direction's name as root plus suffix. For example, root "walk"
        /// with the Top and Left bits set gives "walk_top" and "walk_left", while the other two
        /// slots keep whatever they held. A slot whose passed sprite is null keeps its previous
        /// sprite.
        /// </summary>
        public void SetStandardAnimations(string RootAnimationName, Sprite DefaultAnimationSprite, Sprite[] AnimationSpecificSprite, UInt32 SupportedAnimationDirection)
        {
            // The length check only logs and does not stop the method; the array is still indexed
            // below for each supported direction.
            if (AnimationSpecificSprite.Length != 4)
                Debug.LogWarning("CharacterAnimationBindingHelper.SetStandardAnimations(): The array(AnimationSpecificSprite) received must have a length of 4, respecting the CharacterDirection enum values!");

            // A direction counts as supported when its flag bit is set in the mask, that is, when
            // the AND result is non-zero.
            if ((SupportedAnimationDirection & (UInt32)AnimationDirectionFlag.Top) > 0)
            {
                mAnimationName[(int)CharacterDirection.Top] = RootAnimationName + GetDirectionPostfix(AnimationDirectionFlag.Top);
                if (AnimationSpecificSprite[(int)CharacterDirection.Top] != null)
                    mSpecificAnimationSprite[(int)CharacterDirection.Top] = AnimationSpecificSprite[(int)CharacterDirection.Top];
            }
            if ((SupportedAnimationDirection & (UInt32)AnimationDirectionFlag.Bottom) > 0)
            {
                mAnimationName[(int)CharacterDirection.Bottom] = RootAnimationName + GetDirectionPostfix(AnimationDirectionFlag.Bottom);
                if (AnimationSpecificSprite[(int)CharacterDirection.Bottom] != null)
                    mSpecificAnimationSprite[(int)CharacterDirection.Bottom] = AnimationSpecificSprite[(int)CharacterDirection.Bottom];
            }
            if ((SupportedAnimationDirection & (UInt32)AnimationDirectionFlag.Left) > 0)
            {
                mAnimationName[(int)CharacterDirection.Left] = RootAnimationName + GetDirectionPostfix(AnimationDirectionFlag.Left);
                if (AnimationSpecificSprite[(int)CharacterDirection.Left] != null)
                    mSpecificAnimationSprite[(int)CharacterDirection.Left] = AnimationSpecificSprite[(int)CharacterDirection.Left];
            }
            if ((SupportedAnimationDirection & (UInt32)AnimationDirectionFlag.Right) > 0)
            {
                mAnimationName[(int)CharacterDirection.Right] = RootAnimationName + GetDirectionPostfix(AnimationDirectionFlag.Right);
                if (AnimationSpecificSprite[(int)CharacterDirection.Right] != null)
                    mSpecificAnimationSprite[(int)CharacterDirection.Right] = AnimationSpecificSprite[(int)CharacterDirection.Right];
            }

            // The default sprite is replaced every time, even with null.
            mDefaultAnimationSprite = DefaultAnimationSprite;
        }

        //Surcharge
        public void SetStandardAnimations(string RootAnimationName, Sprite DefaultAnimationSprite, UInt32 SupportedAnimationDirection)
        {
            // Four null sprites mean no slot gets its own sprite, so GetSprite falls back to the
            // default for every direction.
            Sprite[] SpriteArray = new Sprite[4];

            SetStandardAnimations(RootAnimationName, DefaultAnimationSprite, SpriteArray, SupportedAnimationDirection);
        }

        /// <summary>
        /// Copies the names as given instead of building them from a root. A slot is written only
        /// when its name is non-empty, and its sprite only when that sprite is also non-null. Each
        /// block writes only its own slot, so the order of the four blocks does not matter.
        /// </summary>
        public void SetSpecialCaseAnimations(string[] AnimationNames, Sprite DefaultAnimationSprite, Sprite[] AnimationSpecificSprite)
        {
            if (AnimationNames.Length != 4)
                Debug.LogWarning("CharacterAnimationBindingHelper.SetSpecialCaseAnimations(): The array(AnimationNames) received must have a length of 4, respecting the CharacterDirection enum values!");

            if (AnimationSpecificSprite != null && AnimationSpecificSprite.Length != 4)
                Debug.LogWarning("CharacterAnimationBindingHelper.SetSpecialCaseAnimations(): The array(AnimationSpecificSprite) received must have a length of 4, respecting the CharacterDirection enum values!");

            if (AnimationNames[(int)CharacterDirection.Top].Length > 0)
            {
                mAnimationName[(int)CharacterDirection.Top] = AnimationNames[(int)CharacterDirection.Top];
                if (AnimationSpecificSprite[(int)CharacterDirection.Top] != null)
                    mSpecificAnimationSprite[(int)CharacterDirection.Top] = AnimationSpecificSprite[(int)CharacterDirection.Top];
            }

            if (AnimationNames[(int)CharacterDirection.Left].Length > 0)
            {
                mAnimationName[(int)CharacterDirection.Left] = AnimationNames[(int)CharacterDirection.Left];
                if (AnimationSpecificSprite[(int)CharacterDirection.Left] != null)
                    mSpecificAnimationSprite[(int)CharacterDirection.Left] = AnimationSpecificSprite[(int)CharacterDirection.Left];
            }

            if (AnimationNames[(int)CharacterDirection.Right].Length > 0)
            {
                mAnimationName[(int)CharacterDirection.Right] = AnimationNames[(int)CharacterDirection.Right];
                if (AnimationSpecificSprite[(int)CharacterDirection.Right] != null)
                    mSpecificAnimationSprite[(int)CharacterDirection.Right] = AnimationSpecificSprite[(int)CharacterDirection.Right];
            }

            if (AnimationNames[(int)CharacterDirection.Bottom].Length > 0)
            {
                mAnimationName[(int)CharacterDirection.Bottom] = AnimationNames[(int)CharacterDirection.Bottom];
                if (AnimationSpecificSprite[(int)CharacterDirection.Bottom] != null)
                    mSpecificAnimationSprite[(int)CharacterDirection.Bottom] = AnimationSpecificSprite[(int)CharacterDirection.Bottom];
            }

            mDefaultAnimationSprite = DefaultAnimationSprite;
        }

        //Surcharge
        public void SetSpecialCaseAnimations(string[] AnimationNames, Sprite DefaultAnimationSprite)
        {
            // As in the standard overload, an all-null array leaves only the default sprite in
            // use.
            Sprite[] SpriteArray = new Sprite[4];
            SetSpecialCaseAnimations(AnimationNames, DefaultAnimationSprite, SpriteArray);
        }

        /// <summary>
        /// Resolves a name with two fallbacks: Notdefined is retried as Bottom, and an empty slot
        /// is replaced by the first non-empty slot in index order. When every slot is empty it logs
        /// an error and returns String.Empty, which PlayAnimationOnSprite then passes on as the
        /// animation name.
        /// </summary>
        public string GetAnimationName(CharacterDirection Direction)
        {
            if (Direction == CharacterDirection.Notdefined)
            {
                Debug.LogWarning("CharacterAnimationBindingHelper.GetAnimationName(): Trying to use undefined anim. Reverting to another one");
                // This retry cannot recurse again, because Bottom is not Notdefined, though it may
                // still take the empty-slot fallback.
                return GetAnimationName(CharacterDirection.Bottom);
            }

            int direction = (int)Direction;
            if (mAnimationName[direction].Length > 0)
                return mAnimationName[direction];
            else
            {
                Debug.LogWarning("CharacterAnimationBindingHelper.GetAnimationName(): Unsupported direction: " + Direction.ToString() + ". Reverting to another one");
                foreach (String anim in mAnimationName)
                {
                    if (anim.Length > 0)
                        return anim;
                }
                Debug.LogError("Failed to find a suitable direction");
            }
            return String.Empty;
        }

        /// <summary>
        /// Maps one flag to its name suffix; any value outside the four cases gets "_top".
        /// </summary>
        private string GetDirectionPostfix(AnimationDirectionFlag Flag)
        {
            switch (Flag)
            {
                case AnimationDirectionFlag.Top:
                    {
                        return "_top";
                    }
                case AnimationDirectionFlag.Bottom:
                    {
                        return "_bottom";
                    }
                case AnimationDirectionFlag.Left:
                    {
                        return "_left";
                    }
                case AnimationDirectionFlag.Right:
                    {
                        return "_right";
                    }
            }

            return "_top";
        }
        #endregion
    }
    #endregion

    #region InstanceProperties
    /// <summary>
    /// Keyed by the string from ManageGroupAndRetrieveKey; each value is an
    /// AnimationBindingElement.
    /// </summary>
    public Hashtable AnimationArray
    {
        get { return mAnimationArray; }
    }

    /// <summary>
    /// Maps each AnimationAction to its string key in AnimationArray.
    /// </summary>
    public Hashtable AnimationKeys
    {
        get { return mAnimationKeys; }
    }

    public AnimationAction DefaultAnimationAction
    {
        get { return mDefaultAnimationAction; }
    }

    public CharacterDirection DefaultAnimationDirection
    {
        get { return mDefaultAnimationDirection; }
    }

    /// <summary>
    /// Two-level lookup: mAnimationKeys turns an action into a key, and mAnimationArray turns that
    /// key into its binding element. Both tables are returned directly by the properties above, so
    /// outside code can change them as well.
    /// </summary>
    private Hashtable mAnimationArray = new Hashtable();
    private Hashtable mAnimationKeys = new Hashtable();
    /// <summary>
    /// Holds the enum's default value until SetDefaultAnimationAndDirection is called.
    /// </summary>
    private AnimationAction mDefaultAnimationAction;
    private CharacterDirection mDefaultAnimationDirection = CharacterDirection.Bottom;
    #endregion

    #region PublicMethodes
    public CharacterAnimationBindingHelper()
    {
    }

    /// <summary>
    /// Empties both tables but keeps the default action and direction.
    /// </summary>
    public void ResetHelper()
    {
        mAnimationKeys.Clear();
        mAnimationArray.Clear();
    }

    /// <summary>
    /// Overwrites the caller's sprite with the default sprite of the default action's element. If
    /// the default action has no key, it only warns and leaves the sprite unchanged. It relies on
    /// an element already being stored under that key.
    /// </summary>
    public void InitDefaultSprite(ref Sprite CharacterSprite)
    {
        if (!mAnimationKeys.ContainsKey(mDefaultAnimationAction))
        {
            Debug.LogWarning("CharacterAnimationBindingHelper.InitDefaultSprite() : This default action [" + mDefaultAnimationAction + "] is not define in keys array! Use SetDefaultAnimationAndDirection() function before InitDefaultSprite() function!");
            return;
        }
        string group = RetrieveKey(mDefaultAnimationAction);

        CharacterSprite = ((AnimationBindingElement)mAnimationArray[group]).DefaultAnimationSprite;
    }

    public void SetDefaultAnimationAndDirection(AnimationAction DefaultAnimationAction, CharacterDirection DefaultDirection)
    {
        mDefaultAnimationAction = DefaultAnimationAction;
        mDefaultAnimationDirection = DefaultDirection;
    }

    /// <summary>
    /// Records the action's key under the group without adding an element, so the action plays
    /// whatever element another call stores under that group's name.
    /// </summary>
    public void AddAnimationToGroup(AnimationAction Action, AnimationGroup Group)
    {
        //Only saving key
        ManageGroupAndRetrieveKey(Action, Group);
    }

    public void AddAnimationAction(AnimationAction Action, string AnimationRootName, Sprite AnimationSprite, UInt32 DirectionFlag)
    {
        AddAnimationAction(Action, AnimationGroup.None, AnimationRootName, AnimationSprite, DirectionFlag);
    }

    /// <summary>
    /// The key is stored before the duplicate check. An action added to a group that already has an
    /// element therefore still joins that group, with a warning, and the existing element is kept.
    /// </summary>
    public void AddAnimationAction(AnimationAction Action, AnimationGroup Group, string AnimationRootName, Sprite AnimationSprite, UInt32 DirectionFlag)
    {
        //Saving key
        string group = ManageGroupAndRetrieveKey(Action, Group);

        //Adding binding element after building
        if (mAnimationArray.ContainsKey(group))
        {
            Debug.LogWarning("CharacterAnimationBindingHelper.AddAnimationAction() : This Action [" + Action.ToString() + "] is already define in array! Use AddActionToGroup() to avoid this error msg if it is intented!");
            return;
        }

        AnimationBindingElement Elem = new AnimationBindingElement();
        // The sprite passed here becomes the element's default for every direction.
        Elem.SetStandardAnimations(AnimationRootName, AnimationSprite, DirectionFlag);
        mAnimationArray.Add(group, Elem);
    }

    public void AddAnimationAction(AnimationAction Action, string AnimationRootName, Sprite DefaultAnimationSprite, Sprite[] SpecificAnimationSprite, UInt32 DirectionFlag)
    {
        AddAnimationAction(Action, AnimationGroup.None, AnimationRootName, DefaultAnimationSprite, SpecificAnimationSprite, DirectionFlag);
    }

    public void AddAnimationAction(AnimationAction Action, AnimationGroup Group, string AnimationRootName, Sprite DefaultAnimationSprite, Sprite[] SpecificAnimationSprite, UInt32 DirectionFlag)
    {
        //Saving key
        string group = ManageGroupAndRetrieveKey(Action, Group);

        //Adding binding element after building
        if (mAnimationArray.ContainsKey(group))
        {
            Debug.LogWarning("CharacterAnimationBindingHelper.AddAnimationAction() : This Action [" + Action.ToString() + "] is already define in array! Use AddActionToGroup() to avoid this error msg if it is intented!");
            return;
        }

        AnimationBindingElement Elem = new AnimationBindingElement();
        Elem.SetStandardAnimations(AnimationRootName, DefaultAnimationSprite, SpecificAnimationSprite, DirectionFlag);
        mAnimationArray.Add(group, Elem);
    }

    public void AddSpecialAnimationAction(AnimationAction Action, string[] AnimationNames, Sprite AnimationSprite)
    {
        AddSpecialAnimationAction(Action, AnimationGroup.None, AnimationNames, AnimationSprite);
    }

    /// <summary>
    /// Same flow as AddAnimationAction, but the element takes explicit names per direction through
    /// SetSpecialCaseAnimations.
    /// </summary>
    public void AddSpecialAnimationAction(AnimationAction Action, AnimationGroup Group, string[] AnimationNames, Sprite AnimationSprite)
    {
        //Saving key
        string group = ManageGroupAndRetrieveKey(Action, Group);

        //Adding binding element after building
        if (mAnimationArray.ContainsKey(group))
        {
            Debug.LogWarning("CharacterAnimationBindingHelper.AddAnimationAction() : This Action [" + Action.ToString() + "] is already define in array! Use AddActionToGroup() to avoid this error msg if it is intented!");
            return;
        }

        AnimationBindingElement Elem = new AnimationBindingElement();
        Elem.SetSpecialCaseAnimations(AnimationNames, AnimationSprite);
        mAnimationArray.Add(group, Elem);
    }

    public void AddSpecialAnimationAction(AnimationAction Action, string[] AnimationNames, Sprite DefaultAnimationSprite, Sprite[] SpecificAnimationSprite)
    {
        AddSpecialAnimationAction(Action, AnimationGroup.None, AnimationNames, DefaultAnimationSprite, SpecificAnimationSprite);
    }

    public void AddSpecialAnimationAction(AnimationAction Action, AnimationGroup Group, string[] AnimationNames, Sprite DefaultAnimationSprite, Sprite[] SpecificAnimationSprite)
    {
        //Saving key
        string group = ManageGroupAndRetrieveKey(Action, Group);

        //Adding binding element after building
        if (mAnimationArray.ContainsKey(group))
        {
            Debug.LogWarning("CharacterAnimationBindingHelper.AddAnimationAction() : This Action [" + Action.ToString() + "] is already define in array! Use AddActionToGroup() to avoid this error msg if it is intented!");
            return;
        }

        AnimationBindingElement Elem = new AnimationBindingElement();
        Elem.SetSpecialCaseAnimations(AnimationNames, DefaultAnimationSprite, SpecificAnimationSprite);
        mAnimationArray.Add(group, Elem);
    }

    #region InternalManageMethodes
    /// <summary>
    /// Returns the action's name when Group is None, otherwise the group's name, and stores that
    /// mapping unless the action already has one. The return value is computed from the arguments,
    /// not read back from the table. After a repeated registration with a different group, it can
    /// therefore differ from the stored key.
    /// </summary>
    private string ManageGroupAndRetrieveKey(AnimationAction Action, AnimationGroup Group)
    {
        if (Group == AnimationGroup.None)
        {
            if (!mAnimationKeys.ContainsKey(Action))
                mAnimationKeys.Add(Action, Action.ToString());
            else
                Debug.LogWarning("CharacterAnimationBindingHelper.ManageGroupAndRetrieveKey() : This key [" + Action.ToString() + "] is already defined in mAnimationKeys!");

            return Action.ToString();
        }

        if (!mAnimationKeys.ContainsKey(Action))
            mAnimationKeys.Add(Action, Group.ToString());
        else
            Debug.LogWarning("CharacterAnimationBindingHelper.ManageGroupAndRetrieveKey() : This key [" + Action.ToString() + "] is already defined in mAnimationKeys!");

        return Group.ToString();
    }

    /// <summary>
    /// Returns "Unknown" for an unregistered action instead of null. The Hashtable lookups that
    /// follow then see a missing key rather than a null key, which Hashtable rejects with an
    /// exception.
    /// </summary>
    private string RetrieveKey(AnimationAction Action)
    {
        if (!mAnimationKeys.ContainsKey(Action))
        {
            Debug.LogWarning("CharacterAnimationBindingHelper.RetrieveKey() : This Action [" + Action.ToString() + "] is not define in array!");
            return "Unknown";
        }

        return (string)mAnimationKeys[Action];
    }
    #endregion

    /// <summary>
    /// Resolves action to key to element. It falls back to the default action and direction when
    /// the element is missing or yields no sprite. It then writes the resolved sprite into the
    /// caller's reference and starts the named animation on it; IsLooping is ignored when IsRandom
    /// is true.
    /// </summary>
    public void PlayAnimationOnSprite(AnimationAction Action, CharacterDirection Direction, bool IsLooping, bool IsRandom, ref Sprite CharacterSprite)
    {
        //Color Saving since on a new anim, the sprite loose this param
        Color SpriteColor = new Color(0, 0, 0, 1);
        // With no incoming sprite, the color applied later is opaque black.
        if (CharacterSprite != null)
            SpriteColor = CharacterSprite.color;

        AnimationBindingElement Elem = null;

        string group = RetrieveKey(Action);

        if (mAnimationArray.ContainsKey(group))
            Elem = (AnimationBindingElement)mAnimationArray[group];
        else
        {
            Debug.LogWarning("CharacterAnimationBindingHelper.PlayAnimationOnSprite() : This Action [" + Action.ToString() + "] wasn't found, default animation played!");
            Elem = (AnimationBindingElement)mAnimationArray[RetrieveKey(mDefaultAnimationAction)];
            // The direction is replaced together with the element, so the sprite and the name both
            // come from the default entry.
            Direction = mDefaultAnimationDirection;
        }

        CharacterSprite = Elem.GetSprite(Direction);
        // GetSprite already falls back to the element's default sprite, so this branch runs only
        // when that default is null too.
        if (CharacterSprite == null)
        {

            Debug.LogWarning("CharacterAnimationBindingHelper.PlayAnimationOnSprite() : This Direction [" + Direction.ToString() + "] for this Action [" + Action.ToString() + "] wasn't found, default animation played!");
            Elem = (AnimationBindingElement)mAnimationArray[RetrieveKey(mDefaultAnimationAction)];
            Direction = mDefaultAnimationDirection;
            CharacterSprite = Elem.GetSprite(Direction);
        }

        // The name is taken after any fallback, so it matches the element and direction that
        // produced the sprite.
        String AnimName = Elem.GetAnimationName(Direction);

        if (CharacterSprite != null)
        {
            // Applied to the newly resolved sprite, which may be a different object from the one
            // whose color was saved.
            CharacterSprite.SetColor(SpriteColor);

            if (IsRandom)
                CharacterSprite.PlayAnimRandom(AnimName);
            else
                CharacterSprite.PlayAnim(AnimName, IsLooping);
        }

    }
    #endregion
}
