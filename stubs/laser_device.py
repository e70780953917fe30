#!/usr/bin/env python3
"""Stand-in for the laser rangefinder: a plain replacement for the device, not the device.

It makes a pseudo-terminal, links its other end at the path given (default /tmp/ttyLaser),
prints that path and serves until stopped (Ctrl+C). It reads the frames that SerialPortControl
sends, keeps the device's state (each setting command stores its value) and answers the queries
whose replies the form decodes, in the framing that the form checks. A frame with a wrong check
is logged and not answered. Each frame received and sent is printed.

    python3 stubs/laser_device.py [/tmp/ttyLaser] [--targets 123.4 567.8] [--temp 25]
"""
import argparse
import os
import pty
import select
import time
import tty

# 0x55 setting commands whose 16-bit value the device stores
SETTINGS = {0x04, 0x07, 0x0B, 0x0C, 0x13, 0x1B, 0x20, 0x23, 0x26, 0x29, 0xE4, 0xE6, 0xE7, 0xE8, 0xE9, 0xF8, 0xFA}
# data bytes of the FPGA parameters A1-A8 (B1-B8 answer them back)
FPGA_LEN = {0xA1: 2, 0xA2: 1, 0xA3: 7, 0xA4: 7, 0xA5: 9, 0xA6: 9, 0xA7: 5, 0xA8: 1}


def xor(data):
    c = 0
    for b in data:
        c ^= b
    return c


def frame55(code, data):
    f = bytes([0x55, code, len(data)]) + bytes(data)
    return f + bytes([xor(f)])


def frameAA(code, data):
    f = bytes([0xAA, code, len(data) + 5]) + bytes(data)
    return f + bytes([sum(f) & 0xFF, 0xBB])


def hexs(data):
    return '-'.join('%02X' % b for b in data)


class Device:
    def __init__(self, fd, targets, temp):
        self.fd = fd
        self.targets = sorted(targets)[:2]  # metres
        self.temp = temp  # APD temperature, degrees
        self.apd_on = True
        self.aim = 0  # 0 双向, 1 正向, 2 反向
        self.protocol = 0
        self.shots = 0
        self.debug = False
        self.check = 0
        self.values = {0x04: 100, 0x07: 150, 0x0B: 20, 0x0C: 10, 0x13: 200, 0x1B: 100, 0x20: 60,
                       0x23: 50, 0x26: 1152, 0x29: 0}
        self.hardware_id = b'LR01'
        self.tables = {0xD1: bytes(20), 0xD3: bytes(18)}
        self.fpga = {code: bytes(n) for code, n in FPGA_LEN.items()}
        self.period = None  # continuous ranging
        self.next = 0.0

    def send(self, frame):
        os.write(self.fd, frame)
        print('-> ' + hexs(frame), flush=True)

    def apd_hv(self):
        return min(self.values[0x07], 255) if self.apd_on else 0

    def echoes(self):
        return self.targets if self.apd_on else []

    def ranging(self, code):
        echoes = self.echoes()
        status = 0x80 | 0x20 | 0x10 | (0x04 if self.apd_on else 0)
        if echoes:
            status |= 0x40 | (0x02 if self.aim in (0, 1) else 0) | (0x01 if self.aim in (0, 2) else 0)
        data = [status]
        for i in range(2):
            r = int(round(echoes[i] * 10)) & 0xFFFFFF if i < len(echoes) else 0
            data += [r >> 16, (r >> 8) & 0xFF, r & 0xFF]
        self.shots += 1
        self.send(frame55(code, data + [0, self.apd_hv(), self.temp & 0xFF]))

    def feed(self, buf):
        """Takes the whole frames off buf, returns what is left."""
        while buf:
            if buf[0] in (0x55, 0x5A, 0xAA):
                if len(buf) < 3:
                    break
                n = max(buf[2], 5) if buf[0] == 0xAA else buf[2] + 4
            elif buf[:9] in (b'DebugMode', b'ExitDebug'):
                n = 9
            elif len(buf) < 9 and (b'DebugMode'.startswith(buf) or b'ExitDebug'.startswith(buf)):
                break
            else:
                print('<- %02X not a frame, dropped' % buf[0], flush=True)
                buf = buf[1:]
                continue
            if len(buf) < n:
                break
            self.frame(buf[:n])
            buf = buf[n:]
        return buf

    def frame(self, f):
        print('<- ' + hexs(f), flush=True)
        if f[0] == 0x55:
            ok = xor(f[:-1]) == f[-1]
        elif f[0] == 0x5A:
            ok = ~sum(f[1:-1]) & 0xFF == f[-1]
        elif f[0] == 0xAA:
            ok = sum(f[:-2]) & 0xFF == f[-2] and f[-1] == 0xBB
        else:
            self.debug = f == b'DebugMode'
            return
        if not ok:
            print('   check wrong, not answered', flush=True)
        elif f[0] == 0x55:
            self.command(f[1], f[3:-1])
        elif f[0] == 0x5A:
            self.check = f[3]
        else:
            self.fpga_command(f[1], f[3:-2])

    def command(self, code, data):
        value = data[0] << 8 | data[1] if len(data) >= 2 else 0
        if code == 0x00 or code == 0x1C:  # 停止测距 / 重启
            self.period = None
        elif code == 0x01:
            self.ranging(0x01)
        elif code == 0x02:
            freq = data[1]
            self.period = max(1.0 / freq, 0.1) if freq else 1.0
            self.next = time.time()
        elif code == 0x03:
            bld = self.values[0x04]
            self.send(frame55(0x03, [50, 50, bld >> 8, bld & 0xFF, self.apd_hv(), self.temp & 0xFF, 0x01, 0xF4]))
        elif code == 0x06:
            self.send(frame55(0x06, self.shots.to_bytes(4, 'big')))
        elif code in (0x11, 0x12):
            self.apd_on = code == 0x11
        elif code == 0x1A:
            self.shots = 0
        elif code == 0x22:
            self.aim = {0x01: 0, 0x00: 1, 0x10: 2}.get(value, self.aim)
        elif code == 0x24:
            self.protocol = {0x01: 0, 0x03: 1, 0x04: 2}.get(value, self.protocol)
        elif code == 0x28:
            v = self.values
            data = b''.join(v[c].to_bytes(2, 'big') for c in (0x23, 0x07, 0x0B, 0x0C, 0x13, 0x1B, 0x20, 0x26))
            self.send(frame55(0x28, data + bytes([self.aim, self.protocol, v[0x29] & 1])))
        elif code in (0xD0, 0xD2):
            self.tables[code + 1] = bytes(data)
        elif code in (0xD1, 0xD3):
            self.send(frame55(code, self.tables[code]))
        elif code == 0xE3:
            self.hardware_id = bytes(data[:4])
        elif code == 0xEB:
            self.send(frame55(0xEB, self.hardware_id + self.values.get(0xE4, 0).to_bytes(2, 'big') + b'V1.0'))
        elif code == 0xCB:
            self.send(frameAA(0xBB, [1, 2, 0, 2, 0, 3, 2026 >> 8, 2026 & 0xFF, 12, 1]))
        elif code == 0xF9:
            self.send(frame55(0xF9, [0x04 if self.apd_on else 0, 0]))
        elif code in SETTINGS:
            self.values[code] = value

    def fpga_command(self, code, data):
        if code in FPGA_LEN:
            self.fpga[code] = bytes(data)
        elif 0xC1 <= code <= 0xC8:
            self.send(frameAA(code - 0x10, self.fpga[code - 0x20]))
        elif code == 0xD1:  # 噪声采点: samples asked for, noise points above the A8 threshold
            samples = data[0] << 16 | data[1] << 8 | data[2]
            self.send(frameAA(0xAA, [1]))
            time.sleep(0.3)  # the form takes each reply in a read of its own
            self.send(frameAA(0xE1, (samples // (self.fpga[0xA8][0] + 1)).to_bytes(4, 'big')))
        elif code in (0xD2, 0xD3):
            points = [(int(d / 0.15) & 0xFFFF, min(int(100000 / max(d, 1)), 0xFFFF)) for d in self.echoes()]
            points += [(0, 0)] * (4 - len(points))
            if code == 0xD2:  # y 24 bit, x 16 bit: y1 y2 x1 x2 y3 y4 x3 x4, stack number of A3
                y = [p[1].to_bytes(3, 'big') for p in points]
                x = [p[0].to_bytes(2, 'big') for p in points]
                out = y[0] + y[1] + x[0] + x[1] + y[2] + y[3] + x[2] + x[3] + self.fpga[0xA3][5:7]
            else:  # distance (0.1 m) and energy of two echoes, APD HV and temperature
                d = [min(int(e * 10), 0xFFFF) for e in self.echoes()] + [0, 0]
                out = b''.join(d[i].to_bytes(2, 'big') + points[i][1].to_bytes(2, 'big') for i in range(2))
                out += bytes([self.apd_hv(), self.temp & 0xFF])
            self.send(frameAA(code + 0x10, bytes([data[0]]) + out))


def main():
    ap = argparse.ArgumentParser(description='Stand-in for the laser rangefinder on a pseudo-terminal')
    ap.add_argument('path', nargs='?', default='/tmp/ttyLaser')
    ap.add_argument('--targets', type=float, nargs='*', default=[123.4, 567.8], help='up to two, in metres')
    ap.add_argument('--temp', type=int, default=25, help='APD temperature')
    args = ap.parse_args()
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(args.path):
        os.remove(args.path)
    os.symlink(os.ttyname(slave), args.path)
    print(args.path, flush=True)
    dev = Device(master, args.targets, args.temp)
    buf = b''
    try:
        while True:
            timeout = max(0.0, dev.next - time.time()) if dev.period else None
            if select.select([master], [], [], timeout)[0]:
                buf = dev.feed(buf + os.read(master, 1024))
            if dev.period and time.time() >= dev.next:
                dev.ranging(0x02)
                dev.next += dev.period
    except KeyboardInterrupt:
        pass
    finally:
        os.remove(args.path)


if __name__ == '__main__':
    main()
