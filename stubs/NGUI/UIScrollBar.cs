// Stand-in for NGUI's UIScrollBar: a progress bar the player drags (value, onChange, onDragFinished come from UIProgressBar).
public class UIScrollBar : UIProgressBar
{
}
