/*
 * Lets the designer lock the loaded level through SVNUtils before editing and, once it is locked,
 * unlock it with a commit or a revert. ld.mLocked chooses between the two button sets, and
 * ld.readOnly hides the commit and revert buttons. The result text of the last action is shown in
 * a box styled by mSuccess. EnterState loads the skin that DrawGUI applies first.
 */
using UnityEngine;

public class SVNState : LevelDesigner.ILevelDesignerState
{
	/// <summary>
	/// Set after a failed normal lock so the Steal Lock button appears; cleared on a successful
	/// unlock.
	/// </summary>
	bool stealLockOption = false;
	/// <summary>
	/// The GUISkin to apply.
	/// </summary>
	GUISkin skin;
	bool mSuccess=false;
	string mMessage = string.Empty;
	string mComment = string.Empty;
	/// <summary>
	/// Counts Unlock &amp; Revert clicks: the first only asks for confirmation and the second
	/// reverts. Every other action resets it to 0, so a later revert must be confirmed again.
	/// </summary>
	int nbRevert=0;
	public SVNState()
	{
	}

	/// Update logic
	public void Update(LevelDesigner ld)
	{
	}

	public void DrawGUI(LevelDesigner ld)
	{
		// skin application
		GUI.skin = skin;
		GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20f, ld.DockingPoint.y + 140f, 300f, 550f));
		{
			if (!ld.mLocked)
			{
				#region lock
				if (GUILayout.Button("Lock & Edit", GUILayout.Height(50f)))
				{
					string comment = string.Empty;

					mSuccess = SVNUtils.LockLevel(ld.mParams.mLevelToLoad, false, out comment);

					if(mSuccess)
					{
						ld.mLocked = true;
					}
					else
					{
						stealLockOption = true;
					}
					mMessage = comment;
					nbRevert = 0;

				}

				if (stealLockOption && GUILayout.Button("Steal Lock", GUILayout.Height(50f)))
				{
					string comment = string.Empty;

					// force the lock
					mSuccess = SVNUtils.LockLevel(ld.mParams.mLevelToLoad, true, out comment);

					if(mSuccess)
					{
						ld.mLocked = true;
					}
					mMessage = comment;
					nbRevert = 0;
				}
				#endregion

				if (GUILayout.Button("Read-Only", GUILayout.Height(50f)))
				{
					// Setting mLocked as well hides the lock buttons, while readOnly keeps the
					// commit and revert buttons hidden, so only the message box remains.
					ld.readOnly = true;
					ld.mLocked = true;
					nbRevert = 0;
				}

			}
			else
			{
				if (!ld.readOnly)
				{
					GUILayout.Label("SVN Commit Comment :");
					mComment = GUILayout.TextArea(mComment, GUILayout.Width(300f), GUILayout.Height(100f));

					if (GUILayout.Button("Unlock & Commit", GUILayout.Height(50f)))
					{
						string comment = string.Empty;
						mSuccess = SVNUtils.UnlockLevel(ld.mParams.mLevelToLoad, out comment);

						if(mSuccess)
						{
							ld.mLocked = false;
							stealLockOption = false;
						}

						string commitComment = string.Empty;

						// The commit runs whether or not the unlock succeeded, and the message
						// joins both results.
						SVNUtils.CommitLevel(ld.mParams.mLevelToLoad, out commitComment, mComment);

						mMessage = comment + " and " + commitComment;
						nbRevert = 0;
					}

					// just revert work
					if (GUILayout.Button("Unlock & Revert", GUILayout.Height(50f)))
					{
						if(nbRevert == 0)
						{
							// mSuccess is set false so the warning shows in the Error box style.
							mSuccess = false;
							nbRevert++;
							mMessage = "Are you sure you want to revert and lose ALL YOUR CHANGES?, If so, Click Unlock & Revert Again";
						}
						else
						{
							string comment = string.Empty;

							mSuccess = SVNUtils.UnlockLevel(ld.mParams.mLevelToLoad, out comment);

							if(mSuccess)
							{
								ld.mLocked = false;
								stealLockOption = false;
							}

							string revertComment = string.Empty;


							SVNUtils.RevertLevel(ld.mParams.mLevelToLoad, out revertComment);

							// After the second click the level has been unlocked and reverted, and
							// the designer then returns to the menu.
							mMessage = comment + " and " + revertComment;
							// back to menu
							ld.BackToMenu();
						}

					}
				}
			}

			// Message box Action
			if (mMessage != string.Empty)
			{
				if (mSuccess)
				{
					// "Success" and "Error" are style names looked up in the skin set at the top
					// of DrawGUI.
					GUILayout.Box(mMessage, "Success", GUILayout.Width(300f), GUILayout.Height(100f));
				}
				else
				{
					GUILayout.Box(mMessage, "Error", GUILayout.Width(300f), GUILayout.Height(100f));
				}
			}
		}
		GUILayout.EndArea();
	}

	public void EnterState(LevelDesigner ld)
	{
		skin = AssetLoader.Load<GUISkin>("BoxMsgSkin");
	}

	public void LeaveState(LevelDesigner ld)
	{
	}

}
