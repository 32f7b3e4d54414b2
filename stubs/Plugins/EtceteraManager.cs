// Stand-in for the Prime31 Etcetera plugin's event hub; no mail is ever composed, so mailComposerFinished never fires.
using System;

public static class EtceteraManager
{
	public static event Action<string> mailComposerFinished;
}
