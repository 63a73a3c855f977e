namespace PrineNex.Common.Web.Azure
{
    public enum AzureDeploymenSlots
    {
        Unkown,
        Production,
        Staging
    }

    public enum AzureTargetEnvironments
    {
        Unkown,
        Local,
        Dev,
        Beta,
        Live
    }
}
