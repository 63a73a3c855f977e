using System.Linq;
using DevExpress.Data;
using PrineNex.Common.Data.Extensions;
using Xunit;

namespace PrineNex.Tests.Common
{
    public class QueryableExtensionTests
    {
        [Fact]
        public void UntypedQueryIsFilteredSortedAndSummed()
        {
            IQueryable tasks = new[]
            {
                new TestTask { Name = "b", Effort = 3 },
                new TestTask { Name = "a", Effort = 2 },
                new TestTask { Name = "c", Effort = 1 },
                new TestTask { Name = "a", Effort = 5 }
            }.AsQueryable();

            IQueryable names = tasks.ApplyFilter("[Effort] > 1 And Not [Name] = 'b'").ApplySorting("Effort", ColumnSortOrder.Descending).Select("Name");

            Assert.Equal(new[] { "a", "a" }, names.Cast<string>());
            Assert.Equal(7, tasks.ApplyFilter("[Name] = 'a'").Sum("Effort"));
            Assert.Equal(3, tasks.UniqueValuesForField("Name").Cast<string>().Count());
            Assert.Equal(0, tasks.ApplyFilter("[Name] = 'z'").Sum("Effort"));
        }
    }
}
