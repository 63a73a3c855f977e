using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace PrineNex.Tests.FilterEditor
{
    public class JNSFTest
    {
        /// <summary>
        /// The internal interface loads with every type it names resolved (the stand-in types and
        /// the internal JNSI it reaches across assemblies).
        /// </summary>
        [Fact]
        public void InterfaceLoadsWithItsMembersTypesResolved()
        {
            Type jnsf = Assembly.Load("Janus.Windows.FilterEditor").GetType("Janus.Windows.FilterEditor.JNSF", true);

            string[] members = jnsf.GetMethods()
                .Select(m => m.ReturnType.Name + " " + m.Name + "(" + string.Join(",", m.GetParameters().Select(p => p.ParameterType.FullName)) + ")")
                .OrderBy(s => s, StringComparer.Ordinal).ToArray();

            Assert.True(jnsf.IsInterface && !jnsf.IsPublic);
            Assert.Equal(new[]
            {
                "BuiltInTextList get_BuiltInTextList()",
                "FilterEditor get_FilterEditor()",
                "IJanusCondition get_FilterCondition()",
                "Int32 get_RowHeight()",
                "VisualStyleManager get_VisualStyleManager()",
                "Void InvalidateConditions()",
                "Void OnChildConditionAdded(Janus.Data.IJanusCondition)",
                "Void OnChildConditionRemoved(Janus.Windows.FilterEditor.JNSI)",
                "Void OnConditionChanged()"
            }, members);
        }
    }
}
