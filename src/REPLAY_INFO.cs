/*
 * Holds a replay: the starting board as an INITIAL_CUBE plus up to 18000 frame and operation
 * command pairs. The default constructor preallocates every command, and the other stores the
 * caller's references as given.
 */
namespace Pritalor
{
	class REPLAY_COMMAND
	{
		public short frame;
		public short operation;
		
		public REPLAY_COMMAND() {
		}
	
		public REPLAY_COMMAND(short _frame, short _operation) {
			frame = _frame;
			operation = _operation;
		}
	
	};
	
	class REPLAY_INFO
	{
		public const int MAX_REPLAY_FRAME = 18000;
		
		public INITIAL_CUBE cube;
		public REPLAY_COMMAND[] command = new REPLAY_COMMAND[MAX_REPLAY_FRAME];
		
		public REPLAY_INFO() {
			cube = new INITIAL_CUBE();
			command = new REPLAY_COMMAND[MAX_REPLAY_FRAME];
			for (int i = 0; i < MAX_REPLAY_FRAME; i++) {
				command[i] = new REPLAY_COMMAND();
			}
		}
	
		public REPLAY_INFO(INITIAL_CUBE _cube, REPLAY_COMMAND[] _command) {
			cube = _cube;
			command = _command;
		}
	};
	
}
