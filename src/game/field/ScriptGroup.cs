namespace game.@field
{
    /// <summary>
    /// スクリプトグループ: scripts run side by side; the group ends when every script has ended.
    /// Each script is a java.util.Vector of ScriptObject run front to back.
    /// </summary>
    public class ScriptGroup
    {
        /// <summary> 並行して実行するスクリプト（ScriptObject の Vector） </summary>
        public java.util.Vector scripts_ = new java.util.Vector();

        /// <summary>
        /// スクリプトを追加する
        /// </summary>
        /// <param name="script">ScriptObject の Vector</param>
        public void Add(java.util.Vector script)
        {
            scripts_.AddElement(script);
        }
    }
}
