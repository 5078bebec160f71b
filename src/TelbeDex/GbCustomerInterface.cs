using Com.Fenretix;

namespace TelbeDex
{
}
