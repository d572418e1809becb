/*
 * Shows a laboratory guide image; OnClose closes it through UIManager.
 */
namespace Melvator.UI.Large
{
//! 研究室ガイド用の画像表示UI.
    public class LaboratoryGuideUI : UIBase
    {
        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}
