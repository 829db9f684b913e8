#!/bin/sh
# Stand-in for the machine of the README's example: a seed of what Windows, the multi-seat
# software and the devices leave in the registry, written through the reg.exe stand-in.
# Usage: stubs/seed-machine.sh <folder of IXLARIA.exe>
set -e
reg() { mono "$1/reg.exe" add "$2" /v "$3" /d "$4" ${5:+/t} $5 /f > /dev/null; }
bin=$1
enum='HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\USB'

# What Windows always has.
reg "$bin" 'HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced' ShowSecondsInSystemClock 0 REG_DWORD
reg "$bin" 'HKEY_CURRENT_USER\Control Panel\International' s1159 AM
reg "$bin" 'HKEY_CURRENT_USER\Control Panel\International' s2359 PM
# The multi-seat software.
reg "$bin" 'HKEY_LOCAL_MACHINE\SOFTWARE\IBIK\MultiSeat\multiseatctx' startstations 0 REG_DWORD
# Two terminals, each on its own 0424:2517 hub.
for n in 1 2; do
    hub="VID_0424&PID_2517\\7&2A6B1F0$n&0&1"
    reg "$bin" "$enum\\$hub" DeviceDesc 'Generic USB Hub'
    reg "$bin" "$enum\\$hub" Class USB
    reg "$bin" "$enum\\$hub" Driver "{36FC9E60-C465-11CF-8056-444553540000}\\000$((n + 4))"
    station="$enum\\VID_3080&PID_2002\\STATION0$n"
    reg "$bin" "$station" FriendlyName "Cloud STATION $n"
    reg "$bin" "$station" LocationInformation "Hub_#000$((n + 2))"
    reg "$bin" "$station" Parent "USB\\$hub"
done
# A USB serial device on the hub of the terminal that becomes seat 01.
serial="$enum\\VID_1A86&PID_7523\\5&2B1E3A2&0&4"
reg "$bin" "$serial" FriendlyName 'USB-SERIAL CH340 (COM7)'
reg "$bin" "$serial" LocationInformation 'Port_#0004.Hub_#0003'
