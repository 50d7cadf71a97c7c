/*
 * Checks models and helpers that need no server: binding of the shipped AppConfig.json, the
 * category title formatting, change notification in SoftwareListItem, EsetInstaller.DisplayName
 * and PackageBuilder's zip output. The config test uses reflection, so it covers whatever sections
 * AppConfig declares.
 */
using System.Collections;
using System.ComponentModel;
using System.IO.Compression;
using Microsoft.Extensions.Configuration;
using ZentaVel.Core.Models;
using ZentaVel.Core.Services;

namespace ZentaVel.Core.Tests;

public class ModelTests
{
    [Fact]
    public void ShippedAppConfigBindsEverySection()
    {
        // optional: false makes the test fail at once if AppConfig.json was not copied beside the
        // test binaries.
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "AppConfig.json"), optional: false)
            .Build();

        // An unknown (mistyped) key throws here.
        var config = configuration.Get<AppConfig>(o => o.ErrorOnUnknownConfiguration = true)!;

        // Each top-level property of AppConfig must be bound. For each non-list section, every
        // setting in it must be non-null too. List sections are checked element by element below.
        foreach (var section in typeof(AppConfig).GetProperties())
        {
            var value = section.GetValue(config);
            Assert.True(value != null, $"section {section.Name} is missing");
            if (value is IList) continue;
            foreach (var setting in section.PropertyType.GetProperties())
                Assert.True(setting.GetValue(value) != null, $"{section.Name}.{setting.Name} is missing");
        }
        Assert.NotEmpty(config.ExternalSoftware);
        // Each software entry needs a name, a category and its source: RemotePath for FTP entries,
        // Url for the others.
        Assert.All(config.ExternalSoftware, s => Assert.DoesNotContain(
            new[] { s.Name, s.Category, s.SourceType == SoftwareSourceType.Ftp ? s.RemotePath : s.Url }, string.IsNullOrEmpty));
    }

    [Theory]
    [InlineData("silnik-SQL", "Silnik SQL")]
    [InlineData("office-TOOLS", "Office Tools")]
    [InlineData("a--b", "A  B")]
    [InlineData("", "")]
    public void FormatCategoryNameTitleCasesWords(string raw, string expected)
    {
        Assert.Equal(expected, CategoryHeaderItem.FormatCategoryName(raw));
    }

    [Fact]
    public void SoftwareListItemHandsSelectionAndStatusToItsSoftware()
    {
        var row = new SoftwareListItem();
        var changed = new List<string?>();
        ((INotifyPropertyChanged)row).PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        row.IsSelected = true;
        row.Status = "Pobrano";
        // Setting the same status a second time must raise no further notification, so the list
        // holds one "Status".
        row.Status = "Pobrano";

        Assert.True(row.Software.IsSelected);
        Assert.Equal("Pobrano", row.Software.Status);
        Assert.Equal(new[] { "IsSelected", "Status" }, changed);
    }

    [Fact]
    public void EsetInstallerDisplayNameShowsTheFirstProductsLicence()
    {
        // An installer with no name falls back to "Nieznany instalator", and one without products
        // shows its name alone.
        Assert.Equal("Nieznany instalator", new EsetInstaller().DisplayName);
        Assert.Equal("Office", new EsetInstaller { InstallerName = "Office" }.DisplayName);

        var withProducts = new EsetInstaller
        {
            InstallerName = "Office",
            ActivatedProducts = new() { new() { SubscriptionSupportCode = "AB12" }, new() { SubscriptionSupportCode = "CD34" } }
        };
        // Only the first product's code is shown. CD34 is ignored.
        Assert.Equal("Office (Licencja: AB12)", withProducts.DisplayName);
    }

    [Fact]
    public void CreatePackageZipsFilesFlatSkipsMissingAndReplacesOldZip()
    {
        var root = Directory.CreateTempSubdirectory("zv-pkg").FullName;
        try
        {
            var nested = Directory.CreateDirectory(Path.Combine(root, "a", "b")).FullName;
            var first = Path.Combine(root, "setup.exe");
            var second = Path.Combine(nested, "tool.msi");
            File.WriteAllText(first, "one");
            File.WriteAllText(second, "two");
            var zipPath = Path.Combine(root, "out", "paczka.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(zipPath)!);
            // An existing file at the target path must be replaced, not appended to.
            File.WriteAllText(zipPath, "old package");

            // The third path does not exist and must be skipped without an exception.
            var result = new PackageBuilder().CreatePackage(
                new List<string> { first, second, Path.Combine(root, "missing.exe") }, zipPath);

            Assert.Equal(zipPath, result);
            using var zip = ZipFile.OpenRead(zipPath);
            // Entries carry only file names, so tool.msi is stored without its a/b folders.
            Assert.Equal(new[] { "setup.exe", "tool.msi" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }
}
