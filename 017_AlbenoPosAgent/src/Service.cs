/*
 * Runs the agent as a Windows service. OnStart waits for the local database; DelayedStart then
 * reads configuration, starts the replicator with the server, starts the server with the
 * replicator, and starts a one-minute timer. Each failed step stops what was already started, in
 * reverse order. On each tick OnTimer counts down every id in the replicator's Order while its
 * event is set, and when a count runs out it resets the event and pushes a Request. OnStop and
 * OnShutdown dispose the timer, then stop the replicator and the server.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Threading;
using System.ComponentModel;
using System.ServiceProcess;

namespace Albeno.Pos.Agent
{
	public class Service : ServiceBase
	{
        private Albeno.Pos.Configuration.IPosConfiguration posConfiguration;
		private Timer timer;
		private readonly Container components = null;
	    private readonly Replicator replicator = new Replicator();
		private readonly Server server = new Server();

		public Service()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Errors are written to both logs and rethrown, so OnStart fails before any detector is
        /// created.
        /// </summary>
        string GetConnectionString()
        {
            try
            {
                return
                   new Albeno.Pos.Configuration.PosConfigurationManagerFactory().Create().Get().
                       LocalDatabaseConnectionString;
            }
            catch (Exception e)
            {
                Logger.Log.Error("Error has been detected while attempting to read database connection string.", e);
                Logger.AgentLogDataBase("ERROR", "Error has been detected while attempting to read database connection string.", e.Message);
                throw e;
            }
        }

		/// <summary>
		/// Returns false when the configuration, the setup file or its server element cannot be
		/// read; a bad agent element is logged and skipped while the rest are still applied.
		/// </summary>
		private bool Setup()
		{
			try
			{
                this.posConfiguration = new Albeno.Pos.Configuration.PosConfigurationManagerFactory().Create().Get();

				var document = new XmlDocument();
                // Combined, not appended: under mono-service the base directory has no trailing separator.
                document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Albeno.Pos.setup"));

				var configuration = (XmlElement) document.DocumentElement.SelectSingleNode("server");

				if (configuration == null)
				{
                    Logger.Log.Fatal("Invalid agent configuration.");
                    Logger.AgentLogDataBase("FATAL", "Invalid agent configuration.", string.Empty);
					return false;
				}

                this.replicator.ServerDatabaseServerName = posConfiguration.Server.InstanceName;
         		this.replicator.Unit = posConfiguration.Server.CompanyCode;

                this.server.LocalAddress = posConfiguration.Server.AgentIp;

				// An empty AgentIp falls back to the first address DNS returns for this host name.
				if (string.IsNullOrEmpty(server.LocalAddress))
					this.server.LocalAddress = System.Net.Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();

                this.replicator.LocalDatabaseConnectionString = posConfiguration.LocalDatabaseConnectionString;

				// Each agent element needs id and period attributes. Counts starts equal to
				// Periods, so the first request for an id waits a full period. Ids 1, 3 and 4 take
				// at least 30, ids 5, 6, 7 and 9 take at least 15, and other ids are ignored; for
				// example, period 10 becomes 30 for id 1 and 15 for id 5.
				XmlNodeList nodes = configuration.SelectNodes("agent");

				foreach (XmlElement node in nodes)
				{
					try
					{
						int period = int.Parse(node.Attributes["period"].Value.Trim());

                        switch (node.Attributes["id"].Value.Trim().ToLower())
                        {
                            case "1":
                                this.replicator.Counts[1] = (this.replicator.Periods[1] = (period < 30 ? 30 : period));
                                break;
                            case "3":
                                this.replicator.Counts[3] = (this.replicator.Periods[3] = (period < 30 ? 30 : period));
                                break;
                            case "4":
                                this.replicator.Counts[4] = (this.replicator.Periods[4] = (period < 30 ? 30 : period));
                                break;
                            case "5":
                                this.replicator.Counts[5] = (this.replicator.Periods[5] = (period < 15 ? 15 : period));
                                break;
                            case "6":
                                this.replicator.Counts[6] = (this.replicator.Periods[6] = (period < 15 ? 15 : period));
                                break;
                            case "7":
                                this.replicator.Counts[7] = (this.replicator.Periods[7] = (period < 15 ? 15 : period));
                                break;
                            case "9":
                                this.replicator.Counts[9] = (this.replicator.Periods[9] = (period < 15 ? 15 : period));
                                break;
                        }
						}
					catch (Exception e)
					{
                        Logger.Log.Error("Exception has been detected while attempting to initialize agents.", e);
                        Logger.AgentLogDataBase("ERROR", "Exception has been detected while attempting to initialize agents.", e.Message);
					}
				}

				return true;
			}
			catch (Exception e)
			{
                Logger.Log.Error("Error has been detected while attempting to initialize service.", e);
                Logger.AgentLogDataBase("ERROR", "Error has been detected while attempting to initialize service.", e.Message);
			}

			return false;
		}

		/// <summary>
		/// Runs once a minute. A count drops only on ticks where the event of that id is set within
		/// 10 ms, so period 30 means at least 30 minutes between requests. The lock on Events[0]
		/// matches the one in Server.Parser, and exceptions are swallowed so later ticks still run.
		/// </summary>
		private void OnTimer(object state)
		{
			if (this.replicator.Order.Length > 0)
			{
				try
				{
					lock (this.replicator.Events[0])
					{
						foreach (int id in this.replicator.Order)
						{
							if (id > 0 && id < 10)
							{
								// Ignore paused agents
								if (this.replicator.Periods[id] > 0)
								{
									if (this.replicator.Events[id].WaitOne(10, false))
									{
										this.replicator.Counts[id]--;

										if (this.replicator.Counts[id] <= 0)
										{
											this.replicator.Events[id].Reset();

											this.replicator.Push(new Request(id));

											this.replicator.Counts[id] = this.replicator.Periods[id];
										}
									}
								}
							}
						}
					}
				}
				catch
				{
				}
			}
		}

		private void InitializeComponent()
		{
			this.AutoLog = false;
			this.CanShutdown = true;
			this.ServiceName = "Albeno Pos Agent";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// A machine shutdown reuses the normal stop path.
		/// </summary>
		protected override void OnShutdown()
		{
			Logger.Log.Info("Service shutdown.");
			OnStop();
		}

		protected override void OnStart(string[] args)
		{
            Logger.Log.Info("Initializing delayed service startup.");

		    var connectionDetector = new DatabaseConnectionDetector(GetConnectionString());
		    connectionDetector.DatabaseReady += DelayedStart;
		    connectionDetector.Detect();
		}

	    /// <summary>
	    /// Order matters because the server needs a started replicator. If the timer cannot be
	    /// created, the server is stopped and control falls through to stop the replicator; if
	    /// Setup fails, nothing is started.
	    /// </summary>
	    private void DelayedStart(object state, EventArgs eventArgs)
	    {
            Logger.Log.Info("Starting service after delay.");
	        if (this.Setup())
	        {
	            if (this.replicator.Start(this.server, this.posConfiguration.PosNumber))
	            {
	                if (this.server.Start(this.replicator))
	                {
	                    try
	                    {
	                        this.timer = new Timer(OnTimer, null, new TimeSpan(0, 1, 0), new TimeSpan(0, 1, 0));
	                        return;
	                    }
	                    catch (Exception e)
	                    {
	                        Logger.Log.Error("Problem has been detected while starting service.", e);
	                        Logger.AgentLogDataBase("ERROR", "Problem has been detected while starting service.", e.Message);
	                        this.server.Stop();
	                    }
	                }

	                this.replicator.Stop();
	            }
	        }
	    }

		/// <summary>
		/// The timer goes first so no tick pushes requests while the replicator stops. Both Stop
		/// calls also run when startup never finished, and Server.Stop then does nothing.
		/// </summary>
		protected override void OnStop()
		{
			Logger.Log.Info("Stopping service.");

			if (this.timer != null)
				this.timer.Dispose();

			this.replicator.Stop();
			this.server.Stop();
		}
	}
}
