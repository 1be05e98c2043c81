/// <summary>
/// Product ids for purchases: premium, starter, and a wf and a wv entry for each of four names.
/// </summary>
public enum IAP_Products
{
    premium, starter, wf_alaster, wv_alaster, wf_edna, wv_edna, wf_louisa, wv_louisa, wf_soul, wv_soul
}
