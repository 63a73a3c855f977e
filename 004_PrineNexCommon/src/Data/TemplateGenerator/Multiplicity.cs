namespace PrineNex.Common.Data.TemplateGenerator
{
    /// <summary>
    /// The multiplicity of one end of an <see cref="Association"/>.
    /// </summary>
    public enum Multiplicity
    {
        One,
        Many,
        ZeroOrOne
    }
}
