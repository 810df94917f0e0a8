/*
 * Opens the plugin's effect dialog on a fresh test project and reads the effect list while the
 * dialog is still modal. It then cancels and checks both the returned result and the two sample
 * effect names.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EffectEditorPlugin.Tests
{
    public class PluginTests
    {
        [Fact]
        public void ShowDialogOpensEffectToolWithTheProjectsSets()
        {
            var def = TestUtil.NewProject();
            string[] names = null;
            DialogResult result;
            // The callback gets the modal form, so the tree is read before it closes, and the
            // Cancel it sets is what ShowDialog returns.
            using (TestUtil.OnModal(f =>
            {
                var tree = TestUtil.Get<TreeView>(f, "treeView_effectList");
                names = tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                f.DialogResult = DialogResult.Cancel;
            }))
                result = def.ShowDialog(null);
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal(new[] { "Slash effect", "System flash" }, names);
        }
    }
}
