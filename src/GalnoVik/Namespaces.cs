// Namespaces that using lines name; nothing in them is used yet.
namespace GalnoVik.Login.Datas
{
}

namespace GalnoVik.Login.Exceptions
{
}

namespace GalnoVik.ResearchLab.Ids
{
}

namespace GalnoVik.ResearchLab.Datas
{
}

namespace GalnoVik.User.Datas
{
}
