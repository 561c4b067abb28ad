namespace PictureMojiAnimationGif
{
    /// <summary>
    /// The tools of the editor. 鉛筆 comes first, so it is the default of a new ChildForm. The two
    /// カーソルだけ変更 values only reload the cursor, and 選択変更 and 範囲消去 only name history entries.
    /// </summary>
    public enum ToolMode
    {
        鉛筆,
        消しゴム,
        入れ替え,
        塗り,
        スポイト,
        範囲選択,
        自動選択,
        自動選択カーソルだけ変更,
        範囲選択カーソルだけ変更,
        選択変更,
        範囲消去
    }
}
