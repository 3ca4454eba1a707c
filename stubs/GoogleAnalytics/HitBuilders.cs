// Stand-ins for the Google Analytics v4 plugin's hit builders: they collect a hit's fields (fluent setters) for GoogleAnalyticsV4, which only logs them.
using System.Globalization;

/// <summary>
/// This stub keeps only category and action; the plugin's EventHitBuilder also takes a label and a
/// value.
/// </summary>
public class EventHitBuilder
{
	private string eventCategory = string.Empty;
	private string eventAction = string.Empty;

	public EventHitBuilder SetEventCategory(string eventCategory)
	{
		this.eventCategory = eventCategory;
		return this;
	}

	public EventHitBuilder SetEventAction(string eventAction)
	{
		this.eventAction = eventAction;
		return this;
	}

	public override string ToString()
	{
		return string.Format("event {0}/{1}", eventCategory, eventAction);
	}
}

/// <summary>
/// This stub has no members, unlike the plugin's, which sets category, interval, name and label.
/// </summary>
public class TimingHitBuilder
{
}

public class TransactionHitBuilder
{
	private string transactionID = string.Empty;
	private string affiliation = string.Empty;
	private double revenue;
	private double tax;
	private double shipping;
	private string currencyCode = string.Empty;

	public TransactionHitBuilder SetTransactionID(string transactionID)
	{
		this.transactionID = transactionID;
		return this;
	}

	public TransactionHitBuilder SetAffiliation(string affiliation)
	{
		this.affiliation = affiliation;
		return this;
	}

	public TransactionHitBuilder SetRevenue(double revenue)
	{
		this.revenue = revenue;
		return this;
	}

	public TransactionHitBuilder SetTax(double tax)
	{
		this.tax = tax;
		return this;
	}

	public TransactionHitBuilder SetShipping(double shipping)
	{
		this.shipping = shipping;
		return this;
	}

	public TransactionHitBuilder SetCurrencyCode(string currencyCode)
	{
		this.currencyCode = currencyCode;
		return this;
	}

	public override string ToString()
	{
		return string.Format(CultureInfo.InvariantCulture, "transaction {0} ({1}) revenue {2} tax {3} shipping {4} {5}", transactionID, affiliation, revenue, tax, shipping, currencyCode);
	}
}

public class ItemHitBuilder
{
	private string transactionID = string.Empty;
	private string name = string.Empty;
	private string sku = string.Empty;
	private double price;
	private string category = string.Empty;
	private long quantity;
	private string currencyCode = string.Empty;

	public ItemHitBuilder SetTransactionID(string transactionID)
	{
		this.transactionID = transactionID;
		return this;
	}

	public ItemHitBuilder SetName(string name)
	{
		this.name = name;
		return this;
	}

	public ItemHitBuilder SetSKU(string sku)
	{
		this.sku = sku;
		return this;
	}

	public ItemHitBuilder SetPrice(double price)
	{
		this.price = price;
		return this;
	}

	public ItemHitBuilder SetCategory(string category)
	{
		this.category = category;
		return this;
	}

	public ItemHitBuilder SetQuantity(long quantity)
	{
		this.quantity = quantity;
		return this;
	}

	public ItemHitBuilder SetCurrencyCode(string currencyCode)
	{
		this.currencyCode = currencyCode;
		return this;
	}

	public override string ToString()
	{
		return string.Format(CultureInfo.InvariantCulture, "item {0}: {1} sku {2} category {3} price {4} {5} x{6}", transactionID, name, sku, category, price, currencyCode, quantity);
	}
}
