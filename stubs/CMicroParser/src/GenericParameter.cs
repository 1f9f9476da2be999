// Stand-in for the generic-argument tree the "DDW" parser's node type information carries for the
// translation tool (TypeInformation.GenericType1/2, GenericTResult).
namespace Ice.Norvetra.TranslationTool
{
    /// <summary>One generic argument with up to two generic arguments of its own, e.g.
    /// KeyValuePair`2 with String and Lazy`1.</summary>
    public class GenericParameter
    {
        public GenericParameter(string typeName) : this(typeName, null, null)
        {
        }

        public GenericParameter(string typeName, GenericParameter parameters1, GenericParameter parameters2)
        {
            TypeName = typeName;
            Parameters1 = parameters1;
            Parameters2 = parameters2;
        }

        public string TypeName { get; set; }
        public GenericParameter Parameters1 { get; set; }
        public GenericParameter Parameters2 { get; set; }
    }
}
