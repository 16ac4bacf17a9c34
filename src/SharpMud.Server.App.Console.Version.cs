using System.Reflection ;
using System.Resources ;

[assembly: AssemblyVersion ("0.8.597.*")]
[assembly: NeutralResourcesLanguageAttribute("en-US")]
