// Stand-in (see README).
using System;

public class GooglePurchase
{
}
