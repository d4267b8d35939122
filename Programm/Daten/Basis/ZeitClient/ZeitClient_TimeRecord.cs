using Daten.Basis.IPC;
using Daten.Basis.RALVENOR;
using System;

namespace Daten.Basis.ZeitClient
{
    public sealed partial class ZeitClient
    {
        /// <summary>
        /// Sends one time record (TR01) under the SetTimeRecord command, e.g. a clock event reported
        /// by the app. Unlike EVT1, a TR01 carries any ZeitRecordTyp and input source.
        /// </summary>
        public bool Do_SetTimeRecordEx(Protocol_TR01 Record, out KVP Result)
        {
            Result = NamedPipe_KVP.Status.UnknownStatus;
            try
            {
                var instruction = new Instruction(IpcTimeAttendanceCmd.SetTimeRecord);
                instruction.SetParamsPayload_PB(Record);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(instruction.C_Command, Ok, answer);
                Result = evalResp.Result;
                return evalResp.CmdOK;
            }
            catch (Exception ex)
            {
                Result = NamedPipe_KVP.Status.InspectException(ex);
            }
            return false;
        }
    }
}
