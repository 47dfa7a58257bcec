// Stand-in for the Blend drawing library: maps its XAML namespace to the stand-in shapes.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
