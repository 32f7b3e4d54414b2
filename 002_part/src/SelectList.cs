using System.Collections;
using UnityEngine;

public static class SelectList
{
    public static GUIStyle SelectedStyle = new GUIStyle();
    public static GUIStyle RegStyle      = new GUIStyle();

    // you can skip calling this if you want to provide a specialized PP list rendering.
    public static void SetStyles()
    {
        // Default styles for the elements (you could make these yourself of course)
        SelectedStyle.normal.textColor = Color.green;
        RegStyle.normal.textColor = Color.white;
    }

    // make a selection list. returns the valid option of selected
    public static object CreateSelectList(ICollection list, object selected, GUIStyle defaultStyle, GUIStyle selectedStyle)
    {
        // for each element in the collection that we pass...
        foreach (object item in list)
        {
            GUIStyle selStyle = (selected == item) ? selectedStyle : defaultStyle;

            // create the GUI button with the proper style, elements are assumed to have a nice ToString().
            if (GUILayout.Button(item.ToString(), selStyle))
            {
                // toggle the selection.
                selected = (selected == item) ? null : item;
            }
            GUILayout.Space(3.0f);
        }

        // return the selection in case it changes.
        return selected;
    }

    public delegate bool OnListItemGUI(object item, bool selected, ICollection list);

    /// <summary>
    /// Iterates over a copy, so the handler may change the list during the loop. A false result
    /// deselects the item only if it was the selected one.
    /// </summary>
    public static object CreateSelectList(ICollection list, object selected, OnListItemGUI itemHandler)
    {
        ArrayList cloned = new ArrayList(list);
        // for each element in the cloned list...
        foreach (object item in cloned)
        {
            if (itemHandler(item, item == selected, list) == true)
            {
                selected = item;
            }
            else if (selected == item)
            {
                selected = null;
            }
        }

        // return the selection in case it changes.
        return selected;
    }
}
