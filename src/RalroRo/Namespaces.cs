// RalroRo.Actions and RalroRo.Otils are imported by the GUI scripts; nothing in them is used, so
// the namespaces are only declared here.
namespace RalroRo.Actions
{
}

namespace RalroRo.Otils
{
}
