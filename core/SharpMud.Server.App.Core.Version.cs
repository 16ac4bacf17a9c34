using System.Reflection ;

[assembly: AssemblyVersion ("0.8.597.*")]
