using System;

/// <summary>
/// One decoration of the Decoration table.
/// </summary>
[Serializable]
public class baseDecoration
{
    public int Id;
    public EDecoration Type;
    public string PictureId = string.Empty;
    /// <summary>The currency and amount the decoration is bought for.</summary>
    public E_CostKind CostKind;
    public int Price;
}
