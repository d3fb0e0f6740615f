/*
 * Runs a web service's configured commands in the background and holds them back by time and, for
 * some command types, by distance moved. Invoke walks the commands a finder selects and keeps
 * those that are enabled and pass CanInvoke. For each one it builds a command from the type name,
 * wires the completion and error handlers, records it on a history stack and hands it to the
 * thread pool. CanInvoke reads that same stack, so every command a pass launches becomes the
 * reference point for the checks of later passes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System;
using Evvador;
using Evvador.Commands;
using Evvador.Core;
using Evvador.Interfaces;


namespace Evvador.Services
{
    public class WebServiceInvoker
    {
        /// <summary>
        /// Raised with this invoker as sender when a command it launched completes, ahead of the
        /// caller's completion callback, because RequestComplete is subscribed to each command
        /// first.
        /// </summary>
        public event WebServiceEventHandler WebServiceCommandInvoked;
        #region Properties

        /// <summary>
        /// History of every launched command with the newest on top; GetCommand relies on
        /// enumeration running from top to bottom to find the latest command of a type.
        /// </summary>
        private Stack m_commands = new Stack();
        private IWebService m_webService;
        private ILogger m_logger = IoC.Resolve<ILogger>();
        public IWebService WebService
        {
            get { return m_webService; }
            set { m_webService = value; }
        }
        #endregion


        public WebServiceInvoker(IWebService webService)
        {
            WebService = webService;
        }


        /// <summary>
        /// Thread-pool entry point, so Execute runs on a pool thread rather than on the thread that
        /// called Invoke.
        /// </summary>
        private static void CommandInvoker(Object o)
        {
            WebServiceCommand command = (WebServiceCommand) o;
            command.Execute();
        }


        /// <summary>
        /// Uses an empty finder, whose null CmdType lets every command of the service through.
        /// </summary>
        public void Invoke(WebServiceCommandArgs e, WebServiceEventHandler CompleteCallback,
                           WebServiceEventHandler ExceptionCallback)
        {
            Invoke(e, CompleteCallback, ExceptionCallback, WebServiceCommandFinder.Empty);
        }


        public void Invoke(WebServiceCommandArgs e, WebServiceEventHandler CompleteCallback,
                           WebServiceEventHandler ExceptionCallback, WebServiceCommandFinder finder)
        {
            WebServiceCommand command;
            foreach (IWebServiceCommandInfo cmdInfo in FindCommands(finder))
            {
                if (cmdInfo.IsEnabled && CanInvoke(cmdInfo, e))
                {
                    command = CreateCommand(cmdInfo);

                    // CreateCommand returns WebServiceCommand.Empty for any type name it does not
                    // know; the exception then stops the rest of this pass, though commands queued
                    // earlier in the loop have already been handed to the pool.
                    if (command.IsNull)
                    {
                        throw new Exception(string.Format("WebService Command {0} not found", cmdInfo.CommandType));
                    }


                    command.RequestComplete += new WebServiceEventHandler(RequestComplete);
                    command.RequestComplete += CompleteCallback;
                    command.RequestException += ExceptionCallback;

                    // Stamped and pushed before queuing, so a pass that starts before this command
                    // has even run already sees it in CanInvoke and must wait out
                    // ScheduleInterval.
                    command.Queued = DateTime.Now;
                    command.Args = e;

                    m_commands.Push(command);

                    ThreadPool.QueueUserWorkItem(dynamicInvokeShim, command);
                }
            }
        }


        private WebServiceCommand CreateCommand(IWebServiceCommandInfo cmdInfo)
        {
            // Matched on the lower-cased type name, so the config may spell it in any letter case.
            switch (cmdInfo.CommandType.ToLower())
            {
                case "webservicepostcommand":
                    return new WebServicePostCommand(cmdInfo, this.WebService, m_logger);
                case "webservicefriendfindercommand":
                    return new WebServiceFriendFinderCommand(cmdInfo, this.WebService, m_logger);
                case "webserviceeventfindercommand":
                    return new WebServiceEventFinderCommand(cmdInfo, this.WebService, m_logger);
                case "webserviceversioncheckercommand":
                    return new WebServiceVersionCheckerCommand(cmdInfo, this.WebService, m_logger);
                case "webservicetagfindercommand":
                    return new WebServiceTagFinderCommand(cmdInfo, this.WebService, m_logger);
            }


            return WebServiceCommand.Empty;
        }


        /// <summary>
        /// Allows a command only if enough time has passed since the latest command of its type was
        /// queued. For post and reverse-geocode types the location must also be known and lie more
        /// than Radius statute miles from that command's location. For example, with Radius 0.5, a
        /// move of 0.3 miles gives false even after the interval has elapsed.
        /// </summary>
        private bool CanInvoke(IWebServiceCommandInfo cmdInfo, WebServiceCommandArgs e)
        {
            bool result = true;

            WebServiceCommand lastCmd = GetLastCommand(cmdInfo.CommandType);

            switch (cmdInfo.CommandType.ToLower())
            {
                case "webservicereversegeocodecommand":
                case "webservicepostcommand":
                    result &= !e.Location.Equals(Location.Empty);
                    double dist = GeoMath.Distance(lastCmd.Args.Location.Coordinate, e.Location.Coordinate,
                                                   DistanceUnits.StatuteMiles);
                    result &= dist > cmdInfo.Radius;

                    break;
            }

            // Strictly greater: with a 30-second ScheduleInterval, a command queued 30 seconds ago
            // still blocks, but one queued 31 seconds ago does not.
            result &= DateTime.Now.Subtract(lastCmd.Queued) > cmdInfo.ScheduleInterval;

            return result;
        }


        private void RequestComplete(object sender, WebServiceEventArgs e)
        {
            if (WebServiceCommandInvoked != null)
            {
                WebServiceCommandInvoked(this, e);
            }
        }


        /// <summary>
        /// Level 0 is the most recently pushed command whose class name matches.
        /// </summary>
        private WebServiceCommand GetLastCommand(string typeName)
        {
            return GetCommand(typeName, 0);
        }


        /// <summary>
        /// Counts matches from the top of the stack, so level 1 skips the newest match and returns
        /// the one before it; returns WebServiceCommand.Empty when there are fewer than level + 1
        /// matches.
        /// </summary>
        private WebServiceCommand GetCommand(string typeName, int level)
        {
            int levelSeen = 0;
            foreach (WebServiceCommand cmd in m_commands)
            {
                // Matches the runtime class name in any letter case, as CreateCommand does.
                if (string.Compare(cmd.GetType().Name, typeName, true) == 0)
                {
                    if (levelSeen == level)
                    {
                        return cmd;
                    }

                    levelSeen++;
                }
            }

            return WebServiceCommand.Empty;
        }

        public void Redo(int level)
        {
        }

        private static WaitCallback dynamicInvokeShim = new WaitCallback(CommandInvoker);

        /// <summary>
        /// A finder with a CmdType passes only the commands whose class is or implements it.
        /// </summary>
        public IEnumerable<IWebServiceCommandInfo> FindCommands(WebServiceCommandFinder finder)
        {
            // Builds a throwaway command for each entry only to test its type, and yields entries
            // lazily as the caller iterates.
            foreach (IWebServiceCommandInfo cmdInfo in WebService.Commands)
            {
                if (finder.CmdType == null || finder.CmdType.IsInstanceOfType(CreateCommand(cmdInfo)))
                    yield return cmdInfo;
            }
        }
    }
}
