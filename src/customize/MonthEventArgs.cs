/*
 * Handler signature for month events, taking a sender and MonthEventArgs.
 */
namespace NordeTec.customize
{
    public delegate void MonthEventHandler(object sender, MonthEventArgs e);
}
