/*
 * Header row for a category in the software list. It holds the raw name and item count and exposes
 * a title-cased DisplayName built by FormatCategoryName.
 */
using System;
using System.Linq;

namespace ZentaVel.Core.Models
{
    /// <summary>
    /// Represents a category header in the software list
    /// </summary>
    public class CategoryHeaderItem : ListItem
    {
        public string CategoryName { get; set; } = string.Empty;
        public int ItemCount { get; set; }

        /// <summary>
        /// Display name of the category (for binding)
        /// </summary>
        public string DisplayName => FormatCategoryName(CategoryName);

        /// <summary>
        /// Formats category name to proper capitalization
        /// </summary>
        public static string FormatCategoryName(string categoryName)
        {
            if (string.IsNullOrEmpty(categoryName))
                return categoryName;

            // Special case for acronyms like SQL
            if (categoryName.Equals("silnik-sql", StringComparison.OrdinalIgnoreCase))
                return "Silnik SQL";

            // For other categories, capitalize first letter of each word
            var words = categoryName.Replace("-", " ").Split(' ');
            // Hyphens become spaces, and each word gets an upper-case first letter and a
            // lower-case rest, using the current culture: "office-TOOLS" gives "Office Tools".
            // Consecutive hyphens or spaces leave empty words, which are kept, so "a--b" gives "A
            // B".
            var formattedWords = words.Select(word =>
            {
                if (string.IsNullOrEmpty(word))
                    return word;
                return char.ToUpper(word[0]) + (word.Length > 1 ? word.Substring(1).ToLower() : "");
            });

            return string.Join(" ", formattedWords);
        }
    }
}
