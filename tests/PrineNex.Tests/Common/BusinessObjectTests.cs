using System;
using System.Collections.Generic;
using System.Reflection;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using Xunit;

namespace PrineNex.Tests.Common
{
    public class BusinessObjectTests
    {
        [Serializable]
        [TableInfo(typeof(TestTask))]
        public class MergeableTask : TestTask
        {
            public override IObserverList CustomExpands
            {
                get { return new ObserverList<ICustomExpand>(); }
            }
        }

        // Job 10: a list drops an item once the item is deleted.
        [Fact]
        public void DeletedItemLeavesItsList()
        {
            TestTask kept = new TestTask { Name = "kept" };
            TestTask deleted = new TestTask { Name = "deleted" };
            BusinessObjectList<TestTask> list = new BusinessObjectList<TestTask> { kept, deleted };
            BusinessObjectList<TestTask> found = list.FindAll(t => t.Name != null);

            deleted.ObjectState = BusinessObjectState.Deleted;

            Assert.Equal(new[] { kept }, list);
            Assert.False(list.Contains(deleted.PrimaryKeyValue));
            Assert.Equal(new[] { kept }, found);
        }

        [Fact]
        public void FirstChangeOfUnchangedObjectMarksItModified()
        {
            TestTask task = new TestTask();
            Assert.True(task.IsCreated);
            task.SetObjectState(BusinessObjectState.Unchanged);
            List<string> changed = new List<string>();
            task.PropertyValueChanged += (sender, e) => changed.Add(e.PropertyName);

            task.Name = "new name";

            Assert.True(task.IsModified);
            Assert.Equal(BusinessObjectState.Unchanged, task.PreviousObjectState);
            Assert.Equal(new[] { "Name" }, changed);
            Assert.Throws<ArgumentOutOfRangeException>(() => task.ObjectState = (BusinessObjectState)3);
        }

        [Fact]
        public void MetadataComesFromTheAttributes()
        {
            BusinessObjectMetaData metaData = new BusinessObjectMetaData(typeof(TestTask));
            PropertyInfo name = typeof(TestTask).GetProperty("Name");

            Assert.Equal("TestTask", metaData.TableName);
            Assert.Equal("TaskId", metaData.PrimaryKeyName);
            Assert.Equal(3, metaData.ColumnMetaData.Count);
            Assert.Equal(Visiblity.Visible, MemberVisibilityAttribute.IsVisibleMember(name, Section.Api));
            Assert.Equal(Visiblity.Hidden, MemberVisibilityAttribute.IsVisibleMember(name, Section.Dashboard));
            Assert.Equal(Visiblity.NotFound, MemberVisibilityAttribute.IsVisibleMember(typeof(TestTask).GetProperty("Effort"), Section.Report));
        }

        [Fact]
        public void CopyGetsNewKeyAndRemembersTheSource()
        {
            TestTask source = new TestTask { Name = "source", Effort = 4 };

            TestTask copy = source.Copy<TestTask>();

            Assert.NotEqual(source.TaskId, copy.TaskId);
            Assert.Equal("source", copy.Name);
            Assert.Equal(4, copy.Effort);
        }

        [Fact]
        public void MergedObjectEditsEveryItem()
        {
            BusinessObjectList<MergeableTask> list = new BusinessObjectList<MergeableTask>
            {
                new MergeableTask { Name = "same", Effort = 1 },
                new MergeableTask { Name = "same", Effort = 2 }
            };

            MergeableTask merged = (MergeableTask)list.GetMergedBusinessObject();
            Assert.Equal("same", merged.Name);
            Assert.Null(merged.Effort);
            Assert.True(merged.IsPropertyMerged("Name"));

            merged.Effort = 5;
            list.AssignMergedBusinessObject(merged);

            Assert.Equal(new int?[] { 5, 5 }, new[] { list[0].Effort, list[1].Effort });
            Assert.Equal(new[] { "same", "same" }, new[] { list[0].Name, list[1].Name });
        }

        [Fact]
        public void ConditionOnANullablePropertyFilters()
        {
            ExpressionCollection<TestTask> conditions = new ExpressionCollection<TestTask>();
            conditions.Add("Effort", 5, ExpressionOperation.Equal);

            Func<TestTask, bool> where = conditions.GenerateWhereExpression().Compile();

            Assert.True(where(new TestTask { Effort = 5 }));
            Assert.False(where(new TestTask { Effort = 4 }));
        }

        [Fact]
        public void IncludeOnAListFromMemoryLeavesItAsItIs()
        {
            BusinessObjectList<TestTask> list = new BusinessObjectList<TestTask>(new List<TestTask> { new TestTask { Name = "kept" } });

            Assert.Same(list, list.Include<TestTask, Guid>(t => t.Name, t => t.TaskId, t => t.TaskId));
            Assert.Equal("kept", list[0].Name);
        }

        [Fact]
        public void ClipboardHandsOutCopiesOfTheStoredList()
        {
            BusinessObjectClipboard.SetObjectData(new BusinessObjectList<TestTask> { new TestTask() });

            BusinessObjectList<TestTask> first = BusinessObjectClipboard.GetBusinessObjectListData<TestTask>();
            first.Clear();

            Assert.Single(BusinessObjectClipboard.GetBusinessObjectListData<TestTask>());
            Assert.Empty(BusinessObjectClipboard.GetBusinessObjectListData<MergeableTask>());
        }
    }
}
