/*
 * Reports a custom component as installed, whatever module path is given.
 */
namespace Elysium.SlaveNode
{
    public class CustomComponent : AsfalisComponent
    {
        // MEMO: 現時点ではカスタムコンポーネントはモジュールのみで動作しているようにみえる。
        internal override bool IsInstalled(string modulePath)
        {
            return true;
        }
    }
}
