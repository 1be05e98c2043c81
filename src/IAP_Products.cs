public enum IAP_Products
{
    premium, starter, wf_alaster
}
