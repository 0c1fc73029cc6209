// Stand-in for NGUI's UIPanel: the container of widgets. Nothing is drawn here, so the rebuild calls have nothing to do.
public class UIPanel : UIRect
{
	public void Refresh()
	{
	}

	public void RebuildAllDrawCalls()
	{
	}
}
