namespace Social
{
}
