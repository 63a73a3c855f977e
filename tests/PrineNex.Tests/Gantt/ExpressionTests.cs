using System;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Internal.Expressions;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    public class ExpressionTests
    {
        // Job 8: bar styles pick activities with filter expressions and label them with text
        // templates; a wrong filter is refused with its error message.
        [Fact]
        public void FiltersAndTemplatesAreEvaluatedOnActivities()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            IActivity design = GanttSample.Find(model, "Design"), docs = GanttSample.Find(model, "Docs");

            ActivityBarStyle longTasks = new ActivityBarStyle();
            longTasks.StyleFor = "Normal && Duration >= #0.16:00:00# && Name != \"Build\"";
            Assert.True(longTasks.Accept(design));
            Assert.False(longTasks.Accept(docs));
            Assert.False(longTasks.Accept(GanttSample.Find(model, "Build")));

            ActivityBarText label = longTasks.RightText;
            label.Value = "Name + \" until \" + {EndTime:dd.MM HH:mm}";
            Assert.Equal("Design until 09.01 17:00", label.GetText(design));

            FormatException error = Assert.Throws<FormatException>(() => longTasks.StyleFor = "Duration ~ 2");
            Assert.StartsWith("Error: unknown token '~'", error.Message);
            Assert.Equal("Normal && Duration >= #0.16:00:00# && Name != \"Build\"", longTasks.StyleFor);
        }

        // A conditional ends at its closing parenthesis, so what follows applies to its result;
        // SQRT takes one number.
        [Fact]
        public void ConditionalInParenthesesAndSquareRoot()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            ActivityBarText label = new ActivityBarStyle().RightText;

            label.Value = "10 * (Duration > #0.08:00:00# ? 2 : 1) + 1";
            Assert.Equal("21", label.GetText(GanttSample.Find(model, "Design")));
            Assert.Equal("11", label.GetText(GanttSample.Find(model, "Docs")));

            label.Value = "SQRT(16) + 1";
            Assert.Equal("5", label.GetText(GanttSample.Find(model, "Docs")));
        }

        // A variable added to the context is read back by its name with a leading dollar sign.
        [Fact]
        public void AddedGlobalVariableIsFoundByItsDollarName()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            ActivityEvaluationContext context = new ActivityEvaluationContext(GanttSample.Find(model, "Design"));
            context.AddGlobalVariable("Team", "Ann");

            Assert.Equal("Design by Ann", new Expression("Name + \" by \" + $Team").EvalString(context));
        }
    }
}
