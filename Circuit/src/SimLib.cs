// The namespace the element files import beside Circuit (using SimLib); the helpers they call
// live in Circuit (Utils, Strings), so it holds no type of its own.
namespace SimLib
{
}
