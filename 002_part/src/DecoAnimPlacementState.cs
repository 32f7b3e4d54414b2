/*
 * Drives the level designer's mode for placing and editing animated decorations. DrawGUI only
 * records the user's choices in fields: the selected list entry, the New and Delete button
 * results, the form's text values and the picked sprite. Update then acts on them once per frame.
 * It consumes the New and Delete flags and moves the drag component and collider onto a newly
 * selected piece. It moves the piece with the arrow keys, clones it on D, rebuilds it when another
 * sprite is picked and writes the form values back into its animation info. EnterState has to run
 * before Update, since it creates the keyboard timer and fills both lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Globalization;

public class DecoAnimPlacementState : LevelDesigner.ILevelDesignerState
{
	//--------------------------------------------------

	private object mDecorSelection;
	/// <summary>
	/// Entry chosen in the sprite list, an AnimationSpriteValues from mAnimationList. While a clone
	/// or replacement is being set up it holds a freshly made one, and ClearSelection sets it to
	/// null.
	/// </summary>
	private object mSelectedDecorationAnim;
	/// <summary>
	/// Last sprite-list pick already acted on. isCurrentSelectionSpriteChanged compares against it,
	/// and CreateNewSelection sets it equal to the matched pick so that a new selection does not
	/// count as a sprite change.
	/// </summary>
	private object mPreviousDecorationAnim;
	/// <summary>
	/// Value of mDecorSelection at the end of the last Update. isSelectionChanged uses it to spot a
	/// new pick made by DrawGUI or by the handlers that run earlier in the same Update.
	/// </summary>
	private object mPreviousFrameDecorSelection;
	
	/// <summary>
	/// Shown in the PosX and PosY fields; UpdateSelectedDecorUI rewrites them from the sprite
	/// position on every Update.
	/// </summary>
	private string mSelectedDecorationPosX = string.Empty;
	private string mSelectedDecorationPosY = string.Empty;
	
	private Vector2 mScrollbarPos = new Vector2(0, 0);
	private Vector2 mSpriteScrollBarPos = new Vector2(0, 0);
	private Vector2 mFormScrollBarPos = new Vector2(0, 0);
	
	/// <summary>
	/// mDecorList holds one DecorAnimStringPair per placed decoration and mirrors
	/// ld.mDecorAnimList, so every add or remove below touches both. mAnimationList holds the
	/// sprite choices built in EnterState.
	/// </summary>
	private ArrayList mDecorList = new ArrayList();
	private ArrayList mAnimationList = new ArrayList();
	
	/// <summary>
	/// Piece that currently carries the drag component and box collider, or null when nothing is
	/// selected. The form fields are only read and written back while it is set.
	/// </summary>
	private DecorAnim mSelectedAnim;
	
	/// <summary>
	/// Set by the Delete button in DrawGUI and cleared by DeleteCurrentSelection on the next
	/// Update.
	/// </summary>
	private bool mDelete = false;
	
	/// <summary>
	/// Set by the New button in DrawGUI and cleared by AddNewDecor on the next Update.
	/// </summary>
	private bool mNew = false;
	
	/// <summary>
	/// Text behind the form fields. CreateNewSelection fills them from the animation info and
	/// UpdateSelectedDecorUI parses them back, so they live as strings between frames.
	/// </summary>
	private string mSelectedActionSound = string.Empty;
	private string mSelectedRandomSound = string.Empty;
	private string mSelectedLoopSound = string.Empty;
	private string mSelectedRandomSoundMinFreq = string.Empty;
	private string mSelectedRandomSoundMaxFreq = string.Empty;
	
	/// <summary>
	/// Measures how long an arrow key has been held. It stays null until EnterState creates it, and
	/// Update calls it without a check.
	/// </summary>
	private Timer mKeyboardTimer;
	
	private string mSelectedDestX = string.Empty;
	private string mSelectedDestY = string.Empty;
	
	private string mSelectedSpeed = string.Empty;
	private string mSelectedLoop = string.Empty;
	
	private string mSelectedMinFrequency = string.Empty;
	private string mSelectedMaxFrequency = string.Empty;
	
	private string mSelectedLayer = string.Empty;
	
	public DecoAnimPlacementState ()
		{
		}

	//--------------------------------------------------
	
	public void ClearSelection()
	{
		// Undoes what CreateNewSelection attached: the sprite moves back by +1 on z, its drag
		// component and collider are removed, and the sprite-list pick is forgotten. mSelectedAnim
		// itself stays set, and ChangeSelectionSprite uses it after this call to free the old
		// sprite.
		if(mSelectedAnim != null)
		{
			mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(0,0,1);
			mSelectedAnim.GetSprite().GetGameObject().GetComponent<DragComponent>().DestroyComponent();
			mSelectedDecorationAnim = null;
			UnityEngine.Object.Destroy(mSelectedAnim.GetSprite().GetGameObject().GetComponent<BoxCollider>());	
		}		
	}
		
	/// <summary>
	/// Makes the piece in mDecorSelection the active one. It is moved by -1 on z (ClearSelection
	/// undoes this) and its entry in the sprite list is looked up by sprite name. A drag component
	/// and a collider sized to the sprite are attached, and the form strings are refilled from its
	/// animation info. A null selection just clears mSelectedAnim.
	/// </summary>
	public void CreateNewSelection() 
	{
		if(mDecorSelection != null)
		{
			DecorAnimStringPair dsp = mDecorSelection as DecorAnimStringPair;
			
			mSelectedAnim = dsp.mDecorAnim;
			
			mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(0,0,-1);	
			
			// There is no break, so if several entries share the sprite name the last one wins.
			// With no match, the sprite pick keeps its earlier value, which is null after
			// ClearSelection.
			foreach(object tempobj in mAnimationList)
			{
				string temp = (tempobj as AnimationSpriteValues).mSpriteName;
				if(temp == mSelectedAnim.GetAnimInfo().spriteName)
				{
					mSelectedDecorationAnim = tempobj;
					// Setting both to the same object keeps isCurrentSelectionSpriteChanged from
					// reading this match as a request to rebuild the piece.
					mPreviousDecorationAnim = mSelectedDecorationAnim;
				}
			}
			
			DragComponent comp = mSelectedAnim.GetSprite().GetGameObject().AddComponent<DragComponent>();
			
			if(mSelectedAnim != null)
			{
				comp.Init(mSelectedAnim.GetSprite());
				
				// The collider takes the sprite's width and height with a depth of 1.
				BoxCollider b = mSelectedAnim.GetSprite().GetGameObject().AddComponent<BoxCollider>();
				
				b.size = new Vector3(mSelectedAnim.GetSprite().width,mSelectedAnim.GetSprite().height,1);
				
				mSelectedActionSound = mSelectedAnim.GetAnimInfo().actionSoundName;
				mSelectedLoopSound = mSelectedAnim.GetAnimInfo().loopSoundName;
				mSelectedRandomSound = mSelectedAnim.GetAnimInfo().randomSoundName;
				
				mSelectedRandomSoundMinFreq = mSelectedAnim.GetAnimInfo().randomSoundMinFrequency.ToString();
				mSelectedRandomSoundMaxFreq = mSelectedAnim.GetAnimInfo().randomSoundMaxFrequency.ToString();
				mSelectedMaxFrequency = mSelectedAnim.GetAnimInfo().maxFrequency.ToString();
				mSelectedMaxFrequency = mSelectedAnim.GetAnimInfo().maxFrequency.ToString();
				mSelectedMinFrequency = mSelectedAnim.GetAnimInfo().minFrequency.ToString();
				
				// The Loop field holds "1" or "0"; UpdateSelectedDecorUI turns any value above 0
				// back into true.
				mSelectedLoop = (mSelectedAnim.GetAnimInfo().loop == false) ? "0" : "1";
				
				// Formatted with the invariant culture so the decimal separator is always '.',
				// matching the invariant parse in UpdateSelectedDecorUI; 0.5 shows as "0.5"
				// whatever the machine's locale.
				mSelectedSpeed = mSelectedAnim.GetAnimInfo().speedVariation.ToString(CultureInfo.InvariantCulture);
				
				// The destination is cut to whole numbers here, so 12.7 shows as "12", and that 12
				// is written back on the next Update.
				mSelectedDestX = ((int)mSelectedAnim.GetAnimInfo().destination.x).ToString();
				mSelectedDestY = ((int)mSelectedAnim.GetAnimInfo().destination.y).ToString();
				
				mSelectedLayer = mSelectedAnim.GetAnimInfo().layer.ToString();
			}
		}
		else
		{
			mSelectedAnim = null;	
		}
	}
	
	/// <summary>
	/// Per-frame step, and the order matters. Delete and New run first so that the selection they
	/// change is picked up by the change check in the same frame. mPreviousFrameDecorSelection is
	/// stored last so that clones and sprite swaps made during this call count as already handled.
	/// </summary>
	public void Update(LevelDesigner ld)
	{
		mKeyboardTimer.ForceUpdate();
		
		if(mDelete) 
		{
			DeleteCurrentSelection(ld);
		}
		
		if(mNew)
		{
			AddNewDecor(ld);
		}
		
		if(isSelectionChanged()) 
		{
			// The old piece is detached before the new one is set up; otherwise it would keep its
			// drag component, collider and z offset.
			ClearSelection();
			
			CreateNewSelection();
		}
		
		
		if(mSelectedAnim != null)
		{
			CheckInputs(ld);
			
			// Called only once per frame here, because the check also records the current pick as
			// handled.
			if(isCurrentSelectionSpriteChanged()) 
			{
				ChangeSelectionSprite(ld);
			}
			
			// Runs after any rebuild, so the form values, refreshed by CreateNewSelection, land on
			// the current piece.
			UpdateSelectedDecorUI();
		}
		
		mPreviousFrameDecorSelection = mDecorSelection;
	}
	
	private void CheckInputs(LevelDesigner ld)
	{
		// While an arrow is held, the piece moves 1 unit per frame only once the timer passes 0.2.
		// A quick tap moves nothing while held and exactly 1 unit on release, through the GetKeyUp
		// checks below. Down wins over Up and Left over Right, and a vertical and a horizontal
		// step can combine.
		if(Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.UpArrow) ||
			Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow))
		{
			// Called on every frame that an arrow is down; the else branch resets the timer once
			// all arrows are up.
			mKeyboardTimer.startTime();
			
			if(mKeyboardTimer.getTime() > 0.2)
			{
				if(Input.GetKey(KeyCode.DownArrow))
				{
					mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(0,-1,0);
				}
				
				else if(Input.GetKey(KeyCode.UpArrow))
				{
					mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(0,+1,0);
				}
				
				if(Input.GetKey(KeyCode.LeftArrow)) 
				{
					mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(-1,0,0);
				}
				
				else if(Input.GetKey(KeyCode.RightArrow))
				{
					mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(+1,0,0);
				}
			}
		}
		else {
			mKeyboardTimer.resetTime();
		}
		
		// The release adds one more step, so a hold that already repeated ends 1 unit further than
		// the repeats alone.
		if(Input.GetKeyUp(KeyCode.DownArrow))
		{
			mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(0,-1,0);
		}
		
		else if(Input.GetKeyUp(KeyCode.UpArrow))
		{
			mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(0,+1,0);
		}

		if(Input.GetKeyUp(KeyCode.LeftArrow)) 
		{
			mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(-1,0,0);
		}
		
		else if(Input.GetKeyUp(KeyCode.RightArrow))
		{
			mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(+1,0,0);
		}
		
		// Cloning runs on the key's release, so holding D makes one copy rather than one per
		// frame.
		if(Input.GetKeyUp(KeyCode.D))
		{
			CloneSelected(ld);
		}
	}
	
	/// <summary>
	/// Copies the selected piece at the same position with the same animation settings and makes
	/// the copy the selection. The original loses its drag component and collider, and the copy is
	/// set up by calling CreateNewSelection directly. Update stores mDecorSelection after this
	/// returns, so the next frame does not run the selection change again.
	/// </summary>
	private void CloneSelected(LevelDesigner ld)
	{
		DecorAnim originanim = LevelElementFactory.CreateDecorsAnimElement((mSelectedDecorationAnim as AnimationSpriteValues).mSpriteName, mSelectedAnim.GetAnimInfo().animName, mSelectedAnim.GetAnimInfo().actionSoundName, 
			mSelectedAnim.GetAnimInfo().loopSoundName, (int)mSelectedAnim.GetSprite().GetPosition().x, (int)mSelectedAnim.GetSprite().GetPosition().y, mSelectedAnim.GetAnimInfo().layer, 
			(int)mSelectedAnim.GetAnimInfo().destination.x, (int)mSelectedAnim.GetAnimInfo().destination.y, mSelectedAnim.GetAnimInfo().loop, mSelectedAnim.GetAnimInfo().minFrequency, 
			mSelectedAnim.GetAnimInfo().maxFrequency, mSelectedAnim.GetAnimInfo().speedVariation);
		
		// The label is the new sprite's name, like the entries built by FillDecorList.
		DecorAnimStringPair new_dsp = new DecorAnimStringPair(originanim, originanim.GetSprite().Name);
		
		mDecorSelection = new_dsp;
		
		// Added to both lists so the copy is kept in the designer's list and shown in the
		// decoration list.
		ld.mDecorAnimList.Add(originanim);
		mDecorList.Add(new_dsp);
		
		mSelectedAnim.GetSprite().GetGameObject().GetComponent<DragComponent>().DestroyComponent();
		
		UnityEngine.Object.Destroy(mSelectedAnim.GetSprite().GetGameObject().GetComponent<BoxCollider>());
		
		mSelectedAnim = new_dsp.mDecorAnim;
		
		mSelectedDecorationAnim = new AnimationSpriteValues(new_dsp.mDecorAnim.GetAnimInfo().animName, new_dsp.mDecorAnim.GetSprite().Name);
		
		CreateNewSelection();
		
		// A y offset of int.MaxValue scrolls the decoration list to its end, where the copy was
		// appended.
		mScrollbarPos = new Vector2(0,int.MaxValue);		
	}
	
	/// <summary>
	/// Replaces the selected piece with a new one built from the sprite-list pick. The guard in
	/// effect tests the pick itself: isCurrentSelectionSpriteChanged has already copied
	/// mSelectedDecorationAnim into mPreviousDecorationAnim. So choosing a sprite proceeds, and a
	/// pick that went to null does nothing.
	/// </summary>
	private void ChangeSelectionSprite(LevelDesigner ld) 
	{
		if(mPreviousDecorationAnim != null)
		{
			// Sounds, position, destination, loop, frequencies and speed carry over from the old
			// piece; the layer is set to 8 rather than copied.
			DecorAnim tempdecoranim = LevelElementFactory.CreateDecorsAnimElement((mSelectedDecorationAnim as AnimationSpriteValues).mSpriteName, 
									  				                              (mSelectedDecorationAnim as AnimationSpriteValues).mAnimationName, 
									  				                              mSelectedAnim.GetAnimInfo().actionSoundName, mSelectedAnim.GetAnimInfo().loopSoundName,
									  				                              (int)mSelectedAnim.GetSprite().GetPosition().x, (int)mSelectedAnim.GetSprite().GetPosition().y, 8,
									  				                              (int)mSelectedAnim.GetAnimInfo().destination.x, (int)mSelectedAnim.GetAnimInfo().destination.y,
									  				                              mSelectedAnim.GetAnimInfo().loop, mSelectedAnim.GetAnimInfo().minFrequency, mSelectedAnim.GetAnimInfo().maxFrequency, 
									  				                              mSelectedAnim.GetAnimInfo().speedVariation);

			// Per-sprite sound defaults overwrite what was carried over. Picking "cow", for
			// example, sets its action sound and clears the random sound. A sprite with no case
			// gets no action or random sound and random-sound frequencies of 0.
			switch(tempdecoranim.GetAnimInfo().spriteName)
			{
				case "bird":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "507_env_bird2";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "bird_cry1":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "506_env_bird1";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "bird_cry2":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "507_env_bird2";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "bird_cry3":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "508_env_bird3";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;
			
				case "bird_cry_4":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "509_env_bird4";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "bird_cry_5":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "510_env_bird5";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "env_river":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().loopSoundName = "501_env_river";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "env_cicadas":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "502_env_cicadas";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;
			
				case "frog":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "520_env_frog";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "cavern_frog":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "520_env_frog";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "fish":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = "505_env_fish";
					tempdecoranim.GetAnimInfo().randomSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;
			
				case "generic_cry_1":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "513_env_cry1";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "generic_cry_2":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "514_env_cry2";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "generic_cry_3":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "515_env_cry3";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;
			
				case "generic_cry_4":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "516_env_cry4";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "waves":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "519_env_wave";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "wind":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = "503_env_desertwind";
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "camel_background":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "cow":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = "522_env_cow";
					tempdecoranim.GetAnimInfo().randomSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "cobra":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = "518_env_snake";
					tempdecoranim.GetAnimInfo().randomSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "fennec":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = "517_env_fennec";
					tempdecoranim.GetAnimInfo().randomSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 0;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 0;
				} break;

				case "hippopotame":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = "504_env_hippo";
					tempdecoranim.GetAnimInfo().randomSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				case "ostrich":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = "521_env_ostrich";
					tempdecoranim.GetAnimInfo().randomSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 5;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 15;
				} break;

				// Besides its loop sound, "waterfall" also forces looping and sets all four
				// frequency values to 0.
				case "waterfall":
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().loopSoundName = "512_env_waterfall_loop";
					tempdecoranim.GetAnimInfo().loop = true;
					tempdecoranim.GetAnimInfo().randomSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 0;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 0;
					tempdecoranim.GetAnimInfo().maxFrequency = 0;
					tempdecoranim.GetAnimInfo().minFrequency = 0;
				} break;

				default:
				{
					tempdecoranim.GetAnimInfo().actionSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundName = string.Empty;
					tempdecoranim.GetAnimInfo().randomSoundMinFrequency = 0;
					tempdecoranim.GetAnimInfo().randomSoundMaxFrequency = 0;
				} break;
			}
			
		
			// The old piece is removed everywhere it was registered before its sprite is freed and
			// its object destroyed, the same steps DeleteCurrentSelection takes.
			GameObject.Find("SpriteUpdater").GetComponent<SpriteUpdater>().RemoveSprite(mSelectedAnim.GetSprite());
			
			ld.mDecorAnimList.Remove(mSelectedAnim);
			mDecorList.Remove(mDecorSelection);
		
			mSelectedAnim.GetSprite().GetGameObject().GetComponent<DragComponent>().DestroyComponent();
		
			// Runs while mSelectedAnim still points at the old piece, so the z offset and collider
			// come off that piece; mSelectedAnim is only replaced below.
			ClearSelection();
		
			mSelectedAnim.GetSprite().FreeSprite();
			UnityEngine.Object.Destroy(mSelectedAnim.gameObject);
		
			DecorAnimStringPair new_dsp = new DecorAnimStringPair(tempdecoranim,tempdecoranim.GetSprite().Name);
		
			mDecorSelection = new_dsp;
			
			ld.mDecorAnimList.Add(tempdecoranim);
			mDecorList.Add(new_dsp);
			
			mSelectedAnim = new_dsp.mDecorAnim;
			
			mSelectedDecorationAnim = new AnimationSpriteValues(new_dsp.mDecorAnim.GetAnimInfo().animName, new_dsp.mDecorAnim.GetSprite().Name);
		
			// Refreshes the form strings from the new piece. Without it, the old text would
			// overwrite the sound defaults chosen above when UpdateSelectedDecorUI runs later in
			// this Update.
			CreateNewSelection();
		}
	}
	
	/// <summary>
	/// Requires mSelectedAnim to be set. Clearing mDecorSelection makes the selection check later
	/// in this Update see a change, which leaves nothing selected.
	/// </summary>
	private void DeleteCurrentSelection(LevelDesigner ld)
	{		
		mSelectedAnim.GetSprite().GetGameObject().GetComponent<DragComponent>().DestroyComponent();
		
		GameObject.Find("SpriteUpdater").GetComponent<SpriteUpdater>().RemoveSprite(mSelectedAnim.GetSprite());
		
		ld.mDecorAnimList.Remove(mSelectedAnim);
		mDecorList.Remove(mDecorSelection);
		
		mSelectedAnim.GetSprite().FreeSprite();
		UnityEngine.Object.Destroy(mSelectedAnim.gameObject);
		
		mSelectedAnim = null;
		mDecorSelection = null;
		
		mDelete = false;		
	}
	
	private void AddNewDecor(LevelDesigner ld)
	{
		// Default piece, by the argument order used in CloneSelected: sprite "hippopotame" with
		// animation "idle_bottom" and no action or loop sound. It sits at 256,512 on layer 10 with
		// its destination at the same point, does not loop, and has frequencies 5 to 10 and speed
		// variation 0.
		DecorAnim decorAnim = LevelElementFactory.CreateDecorsAnimElement("hippopotame","idle_bottom","","",256,512,10,256,512,false,5,10,0);
		ld.mDecorAnimList.Add(decorAnim);
		
		DecorAnimStringPair dsp = new DecorAnimStringPair(decorAnim,"hippopotame");
		mDecorList.Add(dsp);
		
		// Only the selection is set here; the change check later in this Update attaches the drag
		// component and fills the form.
		mDecorSelection = dsp;
		
		mScrollbarPos = new Vector2(0, int.MaxValue);
		
		mNew = false;
	}
	
	/// <summary>
	/// Runs every frame while a piece is selected and writes the form fields back into the
	/// animation info. An empty field, or one that no longer parses as a number, keeps the
	/// value it last held.
	/// </summary>
	private void UpdateSelectedDecorUI()
	{
		// PosX and PosY always show the sprite's live position. Text typed in those fields is
		// replaced here rather than moving the piece.
		mSelectedDecorationPosX = mSelectedAnim.GetSprite().GetPosition().x.ToString();
		mSelectedDecorationPosY = mSelectedAnim.GetSprite().GetPosition().y.ToString();
	
		mSelectedAnim.GetAnimInfo().destination.x = ToIntOr(mSelectedDestX, (int)mSelectedAnim.GetAnimInfo().destination.x);
		mSelectedAnim.GetAnimInfo().destination.y = ToIntOr(mSelectedDestY, (int)mSelectedAnim.GetAnimInfo().destination.y);
		
		mSelectedAnim.GetAnimInfo().actionSoundName = mSelectedActionSound;
		mSelectedAnim.GetAnimInfo().loopSoundName = mSelectedLoopSound; 
		mSelectedAnim.GetAnimInfo().randomSoundName = mSelectedRandomSound;
		
		mSelectedAnim.GetAnimInfo().randomSoundMinFrequency = ToIntOr(mSelectedRandomSoundMinFreq, mSelectedAnim.GetAnimInfo().randomSoundMinFrequency);
		mSelectedAnim.GetAnimInfo().randomSoundMaxFrequency = ToIntOr(mSelectedRandomSoundMaxFreq, mSelectedAnim.GetAnimInfo().randomSoundMaxFrequency);
		
		mSelectedAnim.GetAnimInfo().maxFrequency = ToIntOr(mSelectedMaxFrequency, mSelectedAnim.GetAnimInfo().maxFrequency);
		
		mSelectedAnim.GetAnimInfo().minFrequency = ToIntOr(mSelectedMinFrequency, mSelectedAnim.GetAnimInfo().minFrequency);
		
		// Any integer above 0 means looping. "2" gives true, "0" or "-1" gives false, and text
		// that does not parse keeps the current state.
		int tempintloop = ToIntOr(mSelectedLoop, mSelectedAnim.GetAnimInfo().loop ? 1 : 0);
		mSelectedAnim.GetAnimInfo().loop = (tempintloop > 0) ? true : false;
		
		mSelectedAnim.GetAnimInfo().layer = ToIntOr(mSelectedLayer, mSelectedAnim.GetAnimInfo().layer);
		
		float speed;
		// Parsed with the invariant culture, matching how CreateNewSelection formatted it; text
		// that does not parse leaves the speed unchanged.
		if (float.TryParse(mSelectedSpeed, NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
			mSelectedAnim.GetAnimInfo().speedVariation = speed;
	}

	/// <summary>
	/// Parses text as an invariant-culture integer, or returns current if that fails. "12" gives
	/// 12. "", "1.5" and values past int's range, such as "9999999999", fail to parse and give
	/// current.
	/// </summary>
	private static int ToIntOr(string text, int current)
	{
		int value;
		return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : current;
	}
	
	private bool isSelectionChanged()
	{
		// This is a reference comparison on object, so a new pair for the same piece still counts
		// as a change.
		return !(mPreviousFrameDecorSelection == mDecorSelection);
	}
	
	private bool isCurrentSelectionSpriteChanged()
	{
		// Calling this also records the pick as handled, so a second call in the same frame would
		// return false.
		bool retval = !(mSelectedDecorationAnim == mPreviousDecorationAnim);
		
		mPreviousDecorationAnim = mSelectedDecorationAnim;
		
		return retval;	
	}
	
	//--------------------------------------------------
	
	public class DecorAnimStringPair
	{
		/// <summary>
		/// Entry of the decoration list: a placed piece plus the label returned by ToString. Every
		/// caller in this class sets the label to the sprite name.
		/// </summary>
		public string mString;
		public DecorAnim mDecorAnim;
		
		public DecorAnimStringPair(DecorAnim da, string s)
		{
			mDecorAnim = da;
			mString = s;
		}
			
		public override string ToString()
		{
			return mString;
		}
	}
		
	/// <summary>
	/// Entry of the sprite list. ToString joins sprite and animation, so "hippopotame" and
	/// "idle_bottom" give "hippopotame-idle_bottom". CreateNewSelection matches entries by
	/// mSpriteName alone.
	/// </summary>
	public class AnimationSpriteValues
	{
		public string mAnimationName;
		public string mSpriteName;
		
		public AnimationSpriteValues(string anim, string sprite) 
		{
			mAnimationName = anim;
			mSpriteName = sprite;
		}
		
		public override string ToString()
		{
			return mSpriteName + "-" + mAnimationName;
		}
	}
		
	//--------------------------------------------------
	
	public void DrawGUI (LevelDesigner ld)
	{
		// Draws the editor panels and only stores the results in fields; Update acts on them. The
		// right column holds the decoration list with New, and Delete when something is selected.
		// The left column holds the edit form and the sprite list, shown only while an entry is
		// selected.
		GUI.Label (new Rect(ld.DockingPoint.x + 180, ld.DockingPoint.y + 110, 125, 30), "Decorations :");

		GUILayout.BeginArea (new Rect(ld.DockingPoint.x + 180, ld.DockingPoint.y + 140, 125, 550)); 
		mScrollbarPos = GUILayout.BeginScrollView(mScrollbarPos, false, true, GUILayout.Width(120), GUILayout.Height(470));
		
		// The returned entry replaces mDecorSelection; Update compares it with the last frame's to
		// detect a new pick.
		mDecorSelection = SelectList.CreateSelectList(mDecorList, mDecorSelection, SelectList.RegStyle, SelectList.SelectedStyle);
		
		GUILayout.EndScrollView();
		mNew = GUILayout.Button("New");
		
		if(mDecorSelection != null) 
		{
			mDelete = GUILayout.Button("Delete");
			
			DecorAnimStringPair dsp = mDecorSelection as DecorAnimStringPair;
			
			dsp.mDecorAnim.GetSprite().GetGameObject().active = true;
		}
		
		GUILayout.EndArea();

		GUILayout.BeginArea (new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 120, 140, 560));
		if(mDecorSelection != null)
		{
			mFormScrollBarPos = GUILayout.BeginScrollView(mFormScrollBarPos, false, true, GUILayout.Width(140), GUILayout.Height(350));
		
			GUILayout.Label("PosX : ");
			// Each numeric field is stripped of non-numeric characters both before drawing and
			// after editing, so the stored string stays filtered whichever path changed it.
			mSelectedDecorationPosX = StringUtils.ClearNonNumericInString(mSelectedDecorationPosX);
			mSelectedDecorationPosX = GUILayout.TextField(mSelectedDecorationPosX);
			mSelectedDecorationPosX = StringUtils.ClearNonNumericInString(mSelectedDecorationPosX);
			GUILayout.Label("PosY : ");
			mSelectedDecorationPosY = StringUtils.ClearNonNumericInString(mSelectedDecorationPosY);
			mSelectedDecorationPosY = GUILayout.TextField(mSelectedDecorationPosY);
			mSelectedDecorationPosY = StringUtils.ClearNonNumericInString(mSelectedDecorationPosY);
		
			GUILayout.Label("Layer : ");
			mSelectedLayer = StringUtils.ClearNonNumericInString(mSelectedLayer);
			mSelectedLayer = GUILayout.TextField(mSelectedLayer);
			mSelectedLayer = StringUtils.ClearNonNumericInString(mSelectedLayer);
		
			GUILayout.Label("DestX : ");
			mSelectedDestX = StringUtils.ClearNonNumericInString(mSelectedDestX);
			mSelectedDestX = GUILayout.TextField(mSelectedDestX);
			mSelectedDestX = StringUtils.ClearNonNumericInString(mSelectedDestX);
			GUILayout.Label("DestY : ");
			mSelectedDestY = StringUtils.ClearNonNumericInString(mSelectedDestY);
			mSelectedDestY = GUILayout.TextField(mSelectedDestY);
			mSelectedDestY = StringUtils.ClearNonNumericInString(mSelectedDestY);
		
			GUILayout.Label("Speed : ");
			mSelectedSpeed = StringUtils.ClearNonNumericInString(mSelectedSpeed);
			mSelectedSpeed = GUILayout.TextField(mSelectedSpeed);
			mSelectedSpeed = StringUtils.ClearNonNumericInString(mSelectedSpeed);
		
			GUILayout.Label("Loop : ");
			mSelectedLoop = StringUtils.ClearNonNumericInString(mSelectedLoop);
			mSelectedLoop = GUILayout.TextField(mSelectedLoop);
			mSelectedLoop = StringUtils.ClearNonNumericInString(mSelectedLoop);
		
			GUILayout.Label("MinFrequency : ");
			mSelectedMinFrequency = StringUtils.ClearNonNumericInString(mSelectedMinFrequency);
			mSelectedMinFrequency = GUILayout.TextField(mSelectedMinFrequency);
			mSelectedMinFrequency = StringUtils.ClearNonNumericInString(mSelectedMinFrequency);
		
			GUILayout.Label("MaxFrequency : ");
			mSelectedMaxFrequency = StringUtils.ClearNonNumericInString(mSelectedMaxFrequency);
			mSelectedMaxFrequency = GUILayout.TextField(mSelectedMaxFrequency);
			mSelectedMaxFrequency = StringUtils.ClearNonNumericInString(mSelectedMaxFrequency);
		
			GUILayout.Label("Action Sound : ");
			// Sound names copied from the animation info may be null; they are replaced with empty
			// strings before being handed to the text field.
			if(mSelectedActionSound == null) 
			{
				mSelectedActionSound = string.Empty;
			}
			mSelectedActionSound = GUILayout.TextField(mSelectedActionSound);
		
			GUILayout.Label("Loop Sound : ");
			if(mSelectedLoopSound == null) 
			{
				mSelectedLoopSound = string.Empty;
			}
			mSelectedLoopSound = GUILayout.TextField(mSelectedLoopSound);
		
			GUILayout.Label("Random Sound : ");
			if(mSelectedRandomSound == null) 
			{
				mSelectedRandomSound = string.Empty;
			}
			mSelectedRandomSound = GUILayout.TextField(mSelectedRandomSound);
		
			GUILayout.Label("Sound Min Freq : ");
			mSelectedRandomSoundMinFreq = StringUtils.ClearNonNumericInString(mSelectedRandomSoundMinFreq);
			mSelectedRandomSoundMinFreq = GUILayout.TextField(mSelectedRandomSoundMinFreq);
			mSelectedRandomSoundMinFreq = StringUtils.ClearNonNumericInString(mSelectedRandomSoundMinFreq);
			
			GUILayout.Label("Sound Max Freq : ");
			mSelectedRandomSoundMaxFreq = StringUtils.ClearNonNumericInString(mSelectedRandomSoundMaxFreq);
			mSelectedRandomSoundMaxFreq = GUILayout.TextField(mSelectedRandomSoundMaxFreq);
			mSelectedRandomSoundMaxFreq = StringUtils.ClearNonNumericInString(mSelectedRandomSoundMaxFreq);
			
			GUILayout.EndScrollView();
			
			GUILayout.Label("Sprite: ");
			mSpriteScrollBarPos = GUILayout.BeginScrollView(mSpriteScrollBarPos, false, true, GUILayout.Width(140), GUILayout.Height(160));
			
			// A new pick here is noticed by isCurrentSelectionSpriteChanged in the next Update,
			// which then rebuilds the piece through ChangeSelectionSprite.
			mSelectedDecorationAnim = SelectList.CreateSelectList(mAnimationList, mSelectedDecorationAnim, SelectList.RegStyle, SelectList.SelectedStyle);
			
			GUILayout.EndScrollView();
		}
		GUILayout.EndArea();		
	}
	
	//--------------------------------------------------

	public void EnterState (LevelDesigner ld)
	{
		// This has to run before the first Update, which uses the timer without a null check.
		mKeyboardTimer = new Timer();
		
		FillDecorList(ld);
				
		// Sprite choices come from three sprite sheets, in this order; a missing sheet is logged
		// and skipped.
		FillSpriteList("effects_over_ingame_gui");
		FillSpriteList("decors_anim_under_building");
		FillSpriteList("effects");
		
		// Extra entry with animation "dummy" and sprite "sound", added after the sheet entries. No
		// case in ChangeSelectionSprite matches it, so picking it gets the default sound settings.
		AnimationSpriteValues dummy = new AnimationSpriteValues("dummy","sound");
		mAnimationList.Add( dummy );
	}
	
	public void LeaveState (LevelDesigner ld)
	{
		// The selection is cleared first, and then ClearSelection detaches the drag component and
		// collider from the piece that was selected.
		mDecorSelection = null; 
		ClearSelection();
	}
	
	//--------------------------------------------------
	
	private void FillDecorList(LevelDesigner ld) 
	{
		// Rebuilt from ld.mDecorAnimList each time the state is entered, with each entry labelled
		// by its sprite name.
		mDecorList.Clear();
		
		foreach( object o in ld.mDecorAnimList)
		{
			DecorAnim da = o as DecorAnim;
			
			DecorAnimStringPair dsp = new DecorAnimStringPair(da, da.GetSprite().Name);
		
			mDecorList.Add(dsp);
		}
	}
	
	private void FillSpriteList(string spritesetname)
	{
		// Sheets are looked up under "SpriteSheets/".
		SpriteManagerInfo info = SpriteSet.GetManagerInfo("SpriteSheets/" + spritesetname);
		if( info != null )
		{
			BuildList(info);
		}
		else
		{
			Debug.LogError("Sprite manager info not found: " + spritesetname);
		}
	}
	
	/// <summary>
	/// Adds at most one entry per sprite, because of the break. The entry is the first animation,
	/// in enumeration order, that is not the sprite's default or is named "dummy". For the sprites
	/// named in the list, and any whose name contains "volture", the first animation is taken even
	/// if it is the default. A sprite whose only animation is its default, and whose name is not
	/// listed, gets no entry.
	/// </summary>
	private void BuildList (SpriteManagerInfo mgrInfo)
	{
		foreach (SpriteInfo spriteInfo in mgrInfo.SpriteInfos)
		{
			foreach (AnimationInfo animInfo in spriteInfo.Animations.Values)
			{
				// The casts make this a reference comparison against the default animation.
				if ((object)animInfo != (object)spriteInfo.DefaultAnim || animInfo.Name == "dummy" || spriteInfo.name.Contains("volture") || spriteInfo.name == "volcano_smoke01"
					|| spriteInfo.name == "wave" || spriteInfo.name == "waterdrop" || spriteInfo.name == "bird" || spriteInfo.name == "volture" || spriteInfo.name == "waterfall" || spriteInfo.name == "fish")
				{
					mAnimationList.Add(new AnimationSpriteValues(animInfo.Name, spriteInfo.name));
					break ;
				}
			}
		}
	}
}
