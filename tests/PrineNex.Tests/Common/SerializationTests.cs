using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Utils;
using Xunit;

namespace PrineNex.Tests.Common
{
    public class SerializationTests
    {
        [Serializable]
        [DataContract]
        public class Note
        {
            [DataMember]
            public string Text;

            [DataMember]
            public int Count;

            public char Mark;

            public Note Next;
        }

        // Job 6: every serializer of BinaryUtils brings the object back.
        [Theory]
        [InlineData(Serializer.Binary)]
        [InlineData(Serializer.XML)]
        [InlineData(Serializer.Json)]
        [InlineData(Serializer.ProtoBuf)]
        public void NoteSurvivesRoundTrip(Serializer serializer)
        {
            byte[] data = new Note { Text = "hello", Count = 3 }.SerializeObject(serializer);

            Note copy = data.DeserializeObject<Note>(serializer);

            Assert.Equal("hello", copy.Text);
            Assert.Equal(3, copy.Count);
        }

        [Fact]
        public void DataTableSurvivesProtoBufAndCompression()
        {
            DataTable table = new DataTable("Tasks");
            table.Columns.Add("Id", typeof(Guid));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Due", typeof(DateTime));
            Guid id = Guid.NewGuid();
            table.Rows.Add(id, "Plan", new DateTime(2017, 3, 8, 13, 54, 37));
            table.Rows.Add(Guid.NewGuid(), DBNull.Value, DBNull.Value);

            byte[] data = table.SerializeObject(Serializer.ProtoBuf).CompressArray().DecompressArray();
            DataTable copy = data.DeserializeObject<DataTable>(Serializer.ProtoBuf);

            Assert.Equal("Tasks", copy.TableName);
            Assert.Equal(id, copy.Rows[0]["Id"]);
            Assert.Equal(new DateTime(2017, 3, 8, 13, 54, 37), copy.Rows[0]["Due"]);
            Assert.Equal(DBNull.Value, copy.Rows[1]["Name"]);
        }

        [Fact]
        public void BusinessObjectListSurvivesBinaryBusinessObjectFormat()
        {
            BusinessObjectList<TestTask> list = new BusinessObjectList<TestTask> { new TestTask { Name = "A", Effort = 2 }, new TestTask { Name = "B" } };

            BusinessObjectList<TestTask> copy = list.SerializeObject(Serializer.BinaryBusinessObject).DeserializeObject<BusinessObjectList<TestTask>>(Serializer.BinaryBusinessObject);

            Assert.Equal(new[] { "A", "B" }, new[] { copy[0].Name, copy[1].Name });
            Assert.Equal(list[1].TaskId, copy[1].TaskId);
            Assert.Null(copy[1].Effort);
        }

        [Fact]
        public void FieldSerializerKeepsSelectedFieldsAndCycles()
        {
            Note first = new Note { Text = "first", Count = 1 };
            first.Next = new Note { Text = "second", Count = 2, Next = first };

            byte[] data = FieldSerializer.Serialize(first, field => field.Name != "Count");
            Note copy = FieldSerializer.Deserialize<Note>(data);

            Assert.Equal("first", copy.Text);
            Assert.Equal(0, copy.Count);
            Assert.Equal("second", copy.Next.Text);
            Assert.Same(copy, copy.Next.Next);
        }

        [Fact]
        public void FieldSerializerKeepsSharedAndEqualObjects()
        {
            Note shared = new Note { Text = "shared" };
            object[] items = { shared, shared, Tuple.Create("x", 1), Tuple.Create("x", 1) };

            object[] copy = FieldSerializer.Deserialize<object[]>(FieldSerializer.Serialize(items, field => true));

            Assert.Same(copy[0], copy[1]);
            Assert.Equal("shared", ((Note)copy[1]).Text);
            Assert.Equal(Tuple.Create("x", 1), copy[3]);
        }

        [Fact]
        public void FieldSerializerKeepsCharFields()
        {
            Note copy = FieldSerializer.Deserialize<Note>(FieldSerializer.Serialize(new Note { Mark = 'n' }, field => true));

            Assert.Equal('n', copy.Mark);
        }

        [Fact]
        public void UntypedJsonReadIsRefused()
        {
            Assert.Throws<NotImplementedException>(() => BinaryUtils.DeserializeObject(new byte[] { 1 }, Serializer.Json));
            Assert.Null(BinaryUtils.SerializeObject(null, Serializer.Binary));
        }
    }
}
