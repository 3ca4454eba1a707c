// Stand-ins for the Google Analytics v4 plugin's hit builders: the game only passes them on to GoogleAnalyticsV4 so far.
public class EventHitBuilder
{
}

public class TimingHitBuilder
{
}

public class TransactionHitBuilder
{
}

public class ItemHitBuilder
{
}
