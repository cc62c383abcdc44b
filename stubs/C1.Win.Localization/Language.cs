// Stand-in for the maker's localization library (C1.Util.Localization): the languages a control can
// be told to show its texts in, instead of following the current UI culture.
namespace C1.Util.Localization
{
    /// <summary>
    /// A language a control can be set to show its texts in.
    /// </summary>
    public enum Language
    {
        /// <summary>Follow the current UI culture.</summary>
        Default = 0,
        Arabic,
        Chinese,
        ChineseTraditional,
        Czech,
        Danish,
        Dutch,
        English,
        Finnish,
        French,
        German,
        Greek,
        Hebrew,
        Hungarian,
        Italian,
        Japanese,
        Korean,
        Norwegian,
        Persian,
        Polish,
        Portuguese,
        Russian,
        Slovak,
        Spanish,
        Swedish,
        Turkish
    }
}
