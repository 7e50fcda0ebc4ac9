namespace EndlessRunnerFrontEnd
{
}
