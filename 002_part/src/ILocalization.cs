/*
 * Looks up text by id and returns it as a StringSizePair.
 */
using UnityEngine;

public interface ILocalization
{
	StringSizePair TranslateText(string id);
}
