namespace BriteNo.Bean
{
    /// <summary>
    /// One pool of a coin, as read from pridabex.xml.
    /// </summary>
    public interface IPoolSetting
    {
        string HostName { get; }
        int PortNum { get; }
        string Coin { get; }
    }
}
