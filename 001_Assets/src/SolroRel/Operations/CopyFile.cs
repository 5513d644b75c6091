/*
 * Copies src over dst. An existing dst is first moved to dst + BACKUP_SUFFIX, so Undo can put it
 * back (or delete dst when there was none); OnCompleted deletes the backup.
 */
using System;
using System.IO;

namespace SolroRel.Operations
{
    public class CopyFile : IOperation
    {
        public const string BACKUP_SUFFIX = "._op_backup";

        protected string _src;
        protected string _dst;

        public CopyFile()
        {
        }

        public CopyFile(string src, string dst)
        {
            _src = src;
            _dst = dst;
        }

        public string Command
        {
            get { return GetType().Name; }
        }

        public string[] ArgsOfCommand
        {
            get { return new string[] { _src ?? string.Empty, _dst ?? string.Empty }; }
        }

        public void OnCreate(string[] args)
        {
            _src = args != null && args.Length > 0 ? args[0] : null;
            _dst = args != null && args.Length > 1 ? args[1] : null;
        }

        public OperationResult Execute()
        {
            if (string.IsNullOrEmpty(_src) || string.IsNullOrEmpty(_dst) || !File.Exists(_src))
            {
                return new OperationResult(OperationState.OS_ABORT, string.Format("{0}: source file not found, src={1}", Command, _src));
            }
            string backup = _dst + BACKUP_SUFFIX;
            try
            {
                if (File.Exists(_dst))
                {
                    File.Move(_dst, backup, true);
                }
                string dir = Path.GetDirectoryName(_dst);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.Copy(_src, _dst, true);
            }
            catch (Exception e)
            {
                if (File.Exists(backup) && !File.Exists(_dst))
                {
                    File.Move(backup, _dst);
                }
                return new OperationResult(OperationState.OS_ABORT, string.Format("{0}: {1} -> {2} failed: {3}", Command, _src, _dst, e.Message));
            }
            return OperationResult.Succeeded;
        }

        public OperationResult Undo()
        {
            string backup = _dst + BACKUP_SUFFIX;
            try
            {
                if (File.Exists(backup))
                {
                    File.Move(backup, _dst, true);
                }
                else if (File.Exists(_dst))
                {
                    File.Delete(_dst);
                }
            }
            catch (Exception e)
            {
                return new OperationResult(OperationState.OS_ABORT, string.Format("{0}: undo {1} failed: {2}", Command, _dst, e.Message));
            }
            return OperationResult.Succeeded;
        }

        public OperationResult OnCompleted()
        {
            try
            {
                File.Delete(_dst + BACKUP_SUFFIX);
            }
            catch (Exception e)
            {
                return new OperationResult(OperationState.OS_WARNING, string.Format("{0}: backup of {1} not deleted: {2}", Command, _dst, e.Message));
            }
            return OperationResult.Succeeded;
        }
    }
}
