namespace Calrefen.EPass.Types
{
}
