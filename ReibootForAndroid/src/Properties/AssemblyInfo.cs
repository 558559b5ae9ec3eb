// The log is configured from log4net.config beside the program (a rolling file under logs\).
[assembly: log4net.Config.XmlConfigurator(ConfigFile = "log4net.config")]
