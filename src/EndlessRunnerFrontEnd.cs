// Named only by a using line (rcMainDaemon); nothing is used from it.
namespace EndlessRunnerFrontEnd
{
}
