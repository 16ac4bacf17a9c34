namespace SharpMud.DynamicTyping
{
    using System ;

    /// <summary>
    /// Names a type in an assembly file, and creates instances of it.
    /// </summary>
    public class AssembliedTypeLocation
    {
        /// <summary>
        /// Makes an empty location, for the XML serializer.
        /// </summary>
        public AssembliedTypeLocation ()
        {
        }

        /// <summary>
        /// Names the type <paramref name="type"/> in the assembly file <paramref name="assembly"/>.
        /// </summary>
        public AssembliedTypeLocation (string assembly, string type)
        {
            Assembly = assembly ;
            Type = type ;
        }

        /// <summary>
        /// The path of the assembly file.
        /// </summary>
        public string Assembly { get ; set ; }

        /// <summary>
        /// The full name of the type in that assembly.
        /// </summary>
        public string Type { get ; set ; }

        /// <summary>
        /// Loads the assembly and creates an instance of the type with its parameterless constructor.
        /// </summary>
        public object CreateInstance ()
        {
            System.Type type = System.Reflection.Assembly.LoadFrom (Assembly).GetType (Type, true) ;
            return Activator.CreateInstance (type) ;
        }
    }
}
