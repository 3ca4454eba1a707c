/// <summary>
/// Currency of the MOL store payments (IapSetting). No value is named in the code.
/// </summary>
public enum EMolCurrencyCode
{
}
