// Namespaces that files import and take nothing from.
namespace drarono.desc {}
namespace drarono.io {}
