/*
 * Episode button contract: takes game content and a reload action, exposes its buttons, and is set
 * up through Init.
 */
using System.Collections.Generic;
using UnityEngine;

public interface EpisodeButton
{
    EpisodesManager.GameContent gamecontent { set; }
    List<Button> buttons { get; }
    System.Action reloadDelegate { set; }
    void Init();
}
