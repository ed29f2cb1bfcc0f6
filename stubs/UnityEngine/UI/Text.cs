// Stand-in for Unity's uGUI Text: keeps the string and its look (nothing is drawn).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public override string ToString() { return name + " (Text: \"" + m_Text + "\")"; }
	}
}
