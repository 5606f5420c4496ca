/*
 * Polling settings; retries and timeout are held as strings, so any numeric use needs parsing.
 */
namespace Cytefen.Connect.WpfControls.Settings.Case
{
    public interface IPollCase
{
string FieldValue	{
	get;
	set;
}
string Retries	{
	get;
	set;
}
string RetryTimeOut	{
	get;
	set;
}
}
}
