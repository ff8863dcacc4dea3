public class InterstitialAdRequest
{
    public readonly DFPKeyValues KeyValues;

    public InterstitialAdRequest(DFPKeyValues keyValues)
    {
        KeyValues = keyValues;
    }
}
