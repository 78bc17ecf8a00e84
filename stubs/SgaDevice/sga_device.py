#!/usr/bin/env python3
# Stand-in for the SGA2 strain-gauge amplifier on a serial port (005_SolrilorSGA2): a pseudo
# terminal whose slave is linked at the given path (default /tmp/ttySGA2), answering the SGA2
# command set that SgaDevice speaks: commands end with ';', "ADD:n;" selects module n (no
# reply), every other command of an existing module gets one line; unknown commands or values
# get "ERR", and a missing module stays silent.
#   python3 stubs/SgaDevice/sga_device.py [LINK] [MODULES]
import math, os, pty, sys, time, tty

link = sys.argv[1] if len(sys.argv) > 1 else '/tmp/ttySGA2'
modules = [[{'EXC': 5, 'SENSE': 0, 'BRIDGE': 1, 'GAIN': 1, 'offset': 0.0} for _ in range(4)]
           for _ in range(int(sys.argv[2]) if len(sys.argv) > 2 else 1)]
allowed = {'EXC': (5, 10), 'SENSE': (0, 1), 'BRIDGE': (1, 2), 'GAIN': (1, 10, 100)}

def signal(c, ch):
    # bridge output relative to full scale, with a slow 1 Hz ripple
    return (0.002 * (c + 1) + 0.0002 * math.sin(2 * math.pi * time.time())) * ch['EXC'] / 5 / ch['BRIDGE']

def answer(module, cmd):
    name, _, args = cmd.partition(':')
    args = args.split(',') if args else []
    if name == 'GETID': return 'Solrilor SGA2'
    if name == 'GETCH': return str(len(module))
    if name == 'GETFW': return '1.0'
    try:
        c = int(args[0]); ch = module[c]
    except (IndexError, ValueError):
        return 'ERR'
    if name.startswith('SET') and name[3:] in allowed and len(args) == 2 and args[1].isdigit() \
            and int(args[1]) in allowed[name[3:]]:
        ch[name[3:]] = int(args[1])
        return args[1]
    if name.startswith('GET') and name[3:] in allowed: return str(ch[name[3:]])
    if name == 'GETREV': return '0'
    if name == 'AUTOOFS':
        ch['offset'] = signal(c, ch)
        return '100'
    if name == 'GETVAL':
        value = max(-1.0, min(1.0, (signal(c, ch) - ch['offset']) * ch['GAIN']))
        return str(max(-32768, min(32767, int(value * 32768))))
    return 'ERR'

master, slave = pty.openpty()
tty.setraw(slave)  # the slave stays open here, so the port can be closed and opened again
if os.path.lexists(link):
    os.remove(link)
os.symlink(os.ttyname(slave), link)
print(link, flush=True)

address, pending = None, b''
while True:
    pending += os.read(master, 1024)
    *commands, pending = pending.split(b';')
    for cmd in (c.decode('ascii', 'replace').strip() for c in commands):
        if cmd.startswith('ADD:'):
            address = int(cmd[4:]) if cmd[4:].isdigit() else None
        elif address is not None and address < len(modules):
            os.write(master, (answer(modules[address], cmd) + '\n').encode('ascii'))
