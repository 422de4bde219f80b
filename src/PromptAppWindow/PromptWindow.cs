/*
 * The same single-button dialog as WarningWindow; SetPromptText only forwards to SetWarningText.
 */
namespace Solredex.CC.PromptAppWindow
{
    /// <summary>
    /// 提示对话框：只有确定按钮，确定返回 true
    /// </summary>
    public class PromptWindow : WarningWindow
    {
        public void SetPromptText(string text)
        {
            SetWarningText(text);
        }
    }
}
